/*
 * Base class for the log sinks. Each sink keeps a minimum level, initially Information, which
 * hpLog compares with a message's level before calling the sink's WriteLine. A subclass can
 * replace that level with a string value read from HKLM Software\Policies\HP\<subkey>.
 */
using Microsoft.Win32;
using System;

namespace com.hp.siam
{
    public abstract class LogListener
    {
        public Level level = Level.Information;

        protected LogListener() { }
        public abstract void WriteLine(Level severity, DateTime timeStamp, int threadId, string caller, string value);
        
        protected void UpdateLogLevelFromRegistry(string sPolicySubkeyName, string sLogLevelPolicyName)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\HP\" + sPolicySubkeyName);
                if (key != null)
                {
                    object oValue = null;
                    // set the logging level, if it's present
                    oValue = key.GetValue(sLogLevelPolicyName);
                    key.Close();
                    if (oValue != null && oValue.GetType() == typeof(string))
                    {
                        // Parsing ignores case, so "warning" matches Warning. A missing key, a
                        // non-string value or an unknown name leaves the level unchanged, because
                        // every exception is swallowed.
                        this.level = (Level)Enum.Parse(typeof(Level), (string)oValue, true);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
