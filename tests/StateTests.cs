/*
 * Tests provider registration and managed mode in the process-wide State. An xUnit collection
 * fixture, Registration, registers once and passes the same instance to every test in the "State"
 * collection. First it records what an empty-publisher call throws. The managed-mode test decodes
 * a SetManaged request, applies it, checks the registry value under a key named after the
 * correlation id, and deletes that key afterwards.
 */
using System;
using System.Collections.Generic;
using com.hp.siam.core;
using com.hp.siam.models;
using Microsoft.Win32;
using Xunit;

// State, the registry and the working folder are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.hp.siam.Tests
{
    /// <summary>
    /// Registers with State once for the test process, as a provider does at start.
    /// </summary>
    public class Registration
    {
        /// <summary>
        /// The random suffix gives each run its own registry key, so values left by another run are
        /// not read back.
        /// </summary>
        public static readonly string CorrelationId = "siam-test-" + Guid.NewGuid().ToString("N");
        public static readonly Guid ClassId = Guid.NewGuid();
        public Exception EmptyArgumentError;

        public Registration()
        {
            // Recorded before the real registration, so the failure comes from the empty publisher
            // rather than from registering twice.
            EmptyArgumentError = Record.Exception(() => State.Register("Provider", "prov", "1.0", "", CorrelationId, ClassId));
            State.Register("Provider", "prov", "1.0", "Publisher", CorrelationId, ClassId);
        }
    }

    [CollectionDefinition("State")]
    public class StateCollection : ICollectionFixture<Registration> { }

    [Collection("State")]
    public class StateTests
    {
        private Registration m_registration;

        public StateTests(Registration registration)
        {
            m_registration = registration;
        }

        [Fact]
        public void RegisterKeepsTheProviderAndOnlyOnce()
        {
            Assert.IsType<SiamFrameworkException>(m_registration.EmptyArgumentError);
            Assert.True(State.IsRegistered);
            Assert.Equal("Provider", State.RegisteredProviderName);
            Assert.Equal("prov", State.RegisteredProviderShortName);
            Assert.Equal("1.0", State.RegisteredProviderVersion);
            Assert.Equal("Publisher", State.RegisteredProviderPublisher);
            Assert.Equal(Registration.CorrelationId, State.RegisteredProviderCorrelationIdentifier);
            Assert.Equal(Registration.ClassId, State.RegisteredProviderClassId);

            // A second registration must throw even with different values, and the first
            // provider's data must stay in place.
            Assert.Throws<SiamFrameworkException>(() => State.Register("Other", "o", "2.0", "P", "c", Guid.NewGuid()));
            Assert.Equal("Provider", State.RegisteredProviderName);
        }

        [Fact]
        public void ManagedModeIsWrittenToTheRegistryAndReadBack()
        {
            string sKeyPath = @"SOFTWARE\HP\SIAM\SCCM\" + Registration.CorrelationId;
            List<SiamDirective> directives;
            bool withRollback;
            // The decoded exec element is the first directive and carries one SetManaged call with
            // managed set to True.
            new DocumentParser().DecodeRequestDirectives("<si:exec xmlns:si=\"http://frameworks.example/siam\"><si:methods><si:method name=\"SetManaged\">"
                + "<si:params><si:param name=\"managed\">True</si:param></si:params></si:method></si:methods></si:exec>", out directives, out withRollback);
            try
            {
                Assert.True(State.managedMode.SetComponentManagedMode((SiamExec)directives[0], Registration.CorrelationId));
                // True is stored as the number 1 in the Managed value.
                Assert.Equal(1, WinRegistry.Read(RegistryHive.LocalMachine, sKeyPath, "Managed"));

                // The getter takes the registry's word over the state set in this process.
                State.IsManaged = false;
                Assert.True(State.IsManaged);
            }
            finally
            {
                // Passing false avoids an exception if the key was never created, such as when the
                // set call failed.
                Registry.LocalMachine.DeleteSubKeyTree(sKeyPath, false);
            }
        }
    }
}
