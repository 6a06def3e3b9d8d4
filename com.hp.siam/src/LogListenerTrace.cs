/*
 * Forwards each log line, in the same pipe-separated format as the other listeners, to
 * System.Diagnostics.Trace. The constructor turns on Trace.AutoFlush, which applies to every trace
 * listener in the process.
 */
using System;
using System.Diagnostics;

namespace com.hp.siam
{
    public class LogListenerTrace : LogListener
    {
        public LogListenerTrace(Level logLevel)
        {
            level = logLevel;
            // flush after each write
            Trace.AutoFlush = true;
        }

        public override void WriteLine(Level severity, DateTime timeStamp, int threadId, string caller, string value)
        {
            string msg = timeStamp.ToString("yyyy/MM/dd HH:mm:ss.fff") + "|"
                + threadId.ToString("X8") + "|" + severity.ToString().PadRight(11) + "|" + caller + "|" + value;
            Trace.WriteLine(msg);
        }
    }
}
