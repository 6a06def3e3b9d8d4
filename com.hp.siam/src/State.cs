/*
 * Holds process-wide static state: the shared logger, framework objects, the registered provider's
 * properties and the functional-state flags. Register must succeed once before any provider
 * property or mode getter is read; until then those getters throw InvalidOperationException.
 * Static fields initialize in textual order, so logger exists before the ManagedMode constructor
 * logs and sets IsManaged. IsManaged reads the SCCM registry value on its first successful get and
 * keeps the result in _state.
 */
using System;
using System.Collections.Generic;

namespace com.hp.siam
{
    /// <summary>
    /// Contains information about the current state of the SIAM setting and
    /// static variable references to the public interface to the framework.
    /// </summary>
    public static class State
    {
        /// <summary>
        /// Logging interface
        /// </summary>
        public static Logger logger = new Logger();

        public static BiosPublicWmi wmi = new BiosPublicWmi();
        public static TpmFirmware tpm = new TpmFirmware();
        
        /// <summary>
        /// A flag set tested with HasFlag. The IsManaged getter and setter assign it, and each
        /// assignment replaces the whole value.
        /// </summary>
        private static FunctionalState _state = FunctionalState.Unmanaged; // Set initial state to safe default
        
        /// <summary>
        /// Set once by Register and never cleared, so registration lasts for the life of the
        /// process.
        /// </summary>
        private static bool isRegistered = false;
        public static ManagedMode managedMode = new ManagedMode();  // Create managed mode object


        /// <summary>
        /// Filled only by Register, under the keys name, correlationId, clsid, shortname, version
        /// and publisher.
        /// </summary>
        private static Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// Set only after the registry read in the IsManaged getter succeeds. A failed read leaves
        /// it false, so the next get tries again.
        /// </summary>
        private static bool readRegOnceFlag = false;

        /// <summary>
        /// Fixed string, available without registration.
        /// </summary>
        public static string SiamNamespace
        {
            get
            {
                return "http://frameworks.example/siam";
            }
        }

        public static bool IsRegistered
        {
            get
            {
                return isRegistered;
            }
        }

        /// <summary>
        /// All the string provider getters work the same way. They throw before Register;
        /// afterwards, a missing key is logged and gives null, and the "as string" cast also gives
        /// null for a non-string value.
        /// </summary>
        public static string RegisteredProviderName
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                try
                {
                    return properties["name"] as string;
                }
                catch (Exception e)
                {
                    logger.verbose("State property \"name\" cannot be retrieved: " + e.Message);
                    return null;
                }
            }
        }

        public static string RegisteredProviderShortName
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                try
                {
                    return properties["shortname"] as string;
                }
                catch (Exception e)
                {
                    logger.verbose("State property \"shortname\" cannot be retrieved: " + e.Message);
                    return null;
                }
            }
        }

        public static string RegisteredProviderVersion
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                try
                {
                    return properties["version"] as string;
                }
                catch (Exception e)
                {
                    logger.verbose("State property \"version\" cannot be retrieved: " + e.Message);
                    return null;
                }
            }
        }

        public static string RegisteredProviderPublisher
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                try
                {
                    return properties["publisher"] as string;
                }
                catch (Exception e)
                {
                    logger.verbose("State property \"publisher\" cannot be retrieved: " + e.Message);
                    return null;
                }
            }
        }

        public static string RegisteredProviderCorrelationIdentifier
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                try
                {
                    return properties["correlationId"] as string;
                }
                catch (Exception e)
                {
                    logger.verbose("State property \"correlationId\" cannot be retrieved: " + e.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns Guid.Empty if the lookup or unboxing fails. Register rejects Guid.Empty, so it
        /// can't be mistaken for a registered id.
        /// </summary>
        public static Guid RegisteredProviderClassId
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                try
                {
                    return (Guid)properties["clsid"];
                }
                catch (Exception e)
                {
                    logger.verbose("State property \"clsid\" cannot be retrieved: " + e.Message);
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// All six values are checked before anything is stored, and isRegistered is set last. A
        /// rejected call leaves no partial registration and can be retried, while a call after a
        /// successful one throws.
        /// </summary>
        public static void Register(string name, string shortname, string version, string publisher, string correlationIdentifier, Guid classId)
        {
            if (isRegistered)
            {
                throw new core.SiamFrameworkException("Register has already been called");
            }
            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(shortname) || String.IsNullOrEmpty(version) || String.IsNullOrEmpty(publisher) 
                || String.IsNullOrEmpty(correlationIdentifier) || classId == Guid.Empty)
            {
                throw new core.SiamFrameworkException("Register method may not have null or empty parameters");
            }
            properties.Add("name", name);
            properties.Add("correlationId", correlationIdentifier);
            properties.Add("clsid", classId);
            properties.Add("shortname", shortname);
            properties.Add("version", version);
            properties.Add("publisher", publisher);
            isRegistered = true;
            logger.verbose("Registered provider {0} - {1}: {2} with framework", name, correlationIdentifier, classId.ToString());
        }

        public static bool IsManaged
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                else try
                {
                        if (!readRegOnceFlag)
                        {
                            // Reads the "Managed" value for the registered correlation id: 0 gives
                            // Unmanaged and any other number gives Managed. If Read returns null
                            // or a non-int, the cast throws, which is caught below with both
                            // _state and the flag unchanged.
                            if ((int)WinRegistry.Read(Microsoft.Win32.RegistryHive.LocalMachine, string.Format("SOFTWARE\\HP\\SIAM\\SCCM\\{0}", RegisteredProviderCorrelationIdentifier), "Managed") == 0)
                            {
                                _state = FunctionalState.Unmanaged;
                            }
                            else
                            {
                                _state = FunctionalState.Managed;
                            }
                            readRegOnceFlag = true;
                        }
                    }
                    catch(Exception)
                    {
                        logger.verbose("Exception received inside IsManaged.get()");  
                    }


                return _state.HasFlag(FunctionalState.Managed);
            }
            // The setter checks no registration and doesn't set readRegOnceFlag. A value set
            // before the first successful get is therefore replaced by the registry value on that
            // get. Assigning either state also clears any I1, I2 or I3 disabled flag.
            set
            {
                try
                {
                    if (value)
                    {
                        _state = FunctionalState.Managed;
                    }
                    else
                    {
                        _state = FunctionalState.Unmanaged;
                    }
                }
                catch (Exception)
                {
                    logger.verbose("Inside IsManaged.set() ");
                }
            }
        }

        /// <summary>
        /// Allowed unless _state has the I1Disabled flag. Unlike IsManaged, this getter doesn't
        /// read the registry, so it reflects _state as last assigned. IsI2Allowed and IsI3Allowed
        /// below follow the same rule.
        /// </summary>
        public static bool IsI1Allowed
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                return (_state.HasFlag(FunctionalState.I1Disabled)) ? false : true;
            }
        }

        public static bool IsI2Allowed
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                return (_state.HasFlag(FunctionalState.I2Disabled)) ? false : true;
            }
        }

        public static bool IsI3Allowed
        {
            get
            {
                if (!isRegistered)
                {
                    throw new InvalidOperationException("User code has not registered with the framework");
                }
                return (_state.HasFlag(FunctionalState.I3Disabled)) ? false : true;
            }
        }
    }
}
