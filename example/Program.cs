/*
 * Reads the request document whose path is the first argument, decodes it as get directives, reads
 * each named BIOS setting through State.wmi and prints the response document to the console. The
 * process exit code is the document disposition's integer value. On any disposition other than
 * Success, the response carries that disposition and no items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.hp.siam;
using com.hp.siam.models;

namespace com.hp.siam.example
{
    /// <summary>
    /// Answers the get request document named on the command line with the BIOS settings it asks
    /// for, and prints the response document.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            State.Register("Example Provider", "example", "1.0", "Example", "example-provider", new Guid("6f1e7c4a-3b2d-4c8e-9a51-0d2f3e4b5c6d"));

            List<SiamDirective> directives;
            bool withRollback;
            // Passing SiamRequestDirectiveType.Get makes the parser refuse a document of another
            // kind, which leaves the loop below unrun.
            DocumentDispositionCode disposition = new DocumentParser().DecodeRequestDirectives(
                File.ReadAllText(args[0]), out directives, out withRollback, SiamRequestDirectiveType.Get);

            SiamGetResponse response = new SiamGetResponse() { responses = new List<SiamGetItemResponse>() };
            if (disposition == DocumentDispositionCode.Success)
            {
                foreach (SiamGet get in directives)
                {
                    string sValue;
                    int iSubcode;
                    string sSubcodeInfo;
                    // The four-argument overload also reads integer settings as text, and every
                    // name gets an item even when the read fails; the code, subcode and subcode
                    // text then carry the reason.
                    ItemDispositionCode code = State.wmi.GetBiosSettingValue(get.Name, out sValue, out iSubcode, out sSubcodeInfo);
                    response.responses.Add(new SiamGetItemResponse() {
                        Name = get.Name,
                        Code = (int)code,
                        Info = SiamDirective.ItemDispositionCodeDictionary[code],
                        Subcode = iSubcode,
                        SubcodeInfo = sSubcodeInfo,
                        Value = sValue
                    });
                }
            }

            string sResponse;
            // The disposition passed here is the one written into the document.
            response.toXml(disposition, out sResponse);
            Console.Write(sResponse);
            return (int)disposition;
        }
    }
}
