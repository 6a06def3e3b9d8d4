/*
 * Sends each log line to the Windows event log under one event source. The constructor takes the
 * given level and lets the policy registry override it. It may also change the maximum size of the
 * event log that the source belongs to. WriteLine builds the same pipe-separated line as the file
 * and trace listeners, maps the severity to an entry type, and uses the severity's numeric value
 * as the event ID.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;

namespace com.hp.siam
{
    public class LogListenerEvent : LogListener
    {
        private string m_sSourceName;
        /// <summary>
        /// Upper bound, in kilobytes, for the size written to MaximumKilobytes. It equals 65535 ×
        /// 64, and a policy value of 0 selects it.
        /// </summary>
        private const int MAX_MAX_EVENT_LOG_SIZE = 4194240; // 64k multiple that's closest to 4MB

        /// <summary>
        /// Reads the log size from a policy value named "MaxLogSize" under the same subkey as the
        /// level.
        /// </summary>
        public LogListenerEvent(
            Level eLogLevel,
            string sSourceName,
            string sPolicySubkeyName,
            string sLogLevelPolicyName)
            : this(eLogLevel, sSourceName, sPolicySubkeyName, sLogLevelPolicyName, "MaxLogSize")
        {
        }

        public LogListenerEvent(
            Level logLevel,
            string sSourceName,
            string sPolicySubkeyName,
            string sLogLevelPolicyName,
            string sLogSizePolicyName)
        {
            this.level = logLevel;

            // get values from the registry            
            UpdateLogLevelFromRegistry(sPolicySubkeyName, sLogLevelPolicyName);
            UpdateLogSizeFromRegistry(sSourceName, sPolicySubkeyName, sLogSizePolicyName);

            this.m_sSourceName = sSourceName;
        }

        public override void WriteLine(Level severity, DateTime timeStamp, int threadId, string caller, string value)
        {
            try
            {
                // The fields are: the timestamp to milliseconds, the thread id as 8 hex digits
                // (1234 gives 000004D2), the severity padded to 11 characters, the caller and the
                // message.
                string msg = timeStamp.ToString("yyyy/MM/dd HH:mm:ss.fff") + "|"
                    + threadId.ToString("X8") + "|" + severity.ToString().PadRight(11) + "|" + caller + "|" + value;
                EventLog.WriteEntry(this.m_sSourceName, msg, EventTypeFromLevel(severity), (int)severity);
            }
            catch
            {
                // don't kill the parent process if you can't write to the event log
            }
        }

        /// <summary>
        /// Error and Critical give Error entries and Warning gives Warning. Every other level,
        /// including TraceIn, TraceOut and Diag, falls to Information.
        /// </summary>
        private EventLogEntryType EventTypeFromLevel(Level level)
        {
            switch (level)
            {
                case Level.Error:
                case Level.Critical:
                    return EventLogEntryType.Error;
                case Level.Warning:
                    return EventLogEntryType.Warning;
                case Level.Information:
                case Level.Verbose:
                    return EventLogEntryType.Information;
                default:
                    return EventLogEntryType.Information;
            }
        }

        /// <summary>
        /// Only a DWORD policy value is used. Any failure, including a missing value, is swallowed
        /// and the log size stays as it is.
        /// </summary>
        protected void UpdateLogSizeFromRegistry(string sSourceName, string sPolicySubkeyName, string sLogSizePolicyName)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\HP\" + sPolicySubkeyName);
                if (key != null)
                {
                    object oValue = null;
                    // set the max size if it's present
                    oValue = key.GetValue(sLogSizePolicyName);
                    key.Close();
                    Type oValueType = oValue.GetType();
                    if (oValue != null && oValueType == typeof(int))
                    {
                        int maxSize = (int)oValue;
                        if (maxSize == 0)
                        {
                            maxSize = MAX_MAX_EVENT_LOG_SIZE;            // as large as we can get
                        }
                        else
                        {
                            // For example, 1000 becomes 960, while 30 becomes 0 and is then
                            // rejected by the range check below.
                            maxSize = (maxSize / 64) * 64;              // round down to nearest multiple of 64 for API
                        }

                        // A rounded value above the cap, such as 5000000 → 4999936, is ignored
                        // rather than clamped.
                        if (maxSize >= 64 && maxSize <= MAX_MAX_EVENT_LOG_SIZE)
                        {
                            // Looks up the log that the source belongs to on the local machine
                            // ("."). An empty result means the source isn't registered, so nothing
                            // is changed.
                            string logName = EventLog.LogNameFromSourceName(sSourceName, ".");
                            if (!String.IsNullOrEmpty(logName))
                            {
                                EventLog log = null;
                                // The EventLog instance is disposed in finally even if setting
                                // MaximumKilobytes throws.
                                try
                                {
                                    log = new EventLog(logName);
                                    if (log != null)
                                    {
                                        log.MaximumKilobytes = maxSize;
                                    }
                                }
                                finally
                                {
                                    if (log != null)
                                    {
                                        log.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
