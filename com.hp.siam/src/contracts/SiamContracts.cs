/*
 * Defines two service contracts, and only the instance contract has a publisher and get, put and
 * exec calls. Each call takes a request document and returns an int plus a response string.
 */
using System;
using com.hp.siam.models;

namespace com.hp.siam.contracts
{

    public interface IzGenericInstanceServiceContract
    {

        string Version { get; }

        string ID { get; }

        string Description { get; }

        string Publisher { get; }

        int get(string document, out string response);

        int put(string document, out string response);

        int exec(string document, out string response);

    }

    public interface IzGenericSingletonServiceContract
    {

        string Version { get; }

        string ID { get; }

        string Description { get; }

    }

}
