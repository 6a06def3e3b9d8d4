/*
 * Sets up a process-wide log the first time Global is used. The static constructor adds a trace
 * listener and a file listener, both at Information level, with the file named after the assembly
 * plus ".v1.log". It then writes a banner with the assembly location, command line, versions and
 * file timestamp.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace com.hp.siam{
    [ComVisibleAttribute(false)]
    class Global{
        public static hpLog Log { get; private set; }

        static Global(){
            InitializeLogging();
            // Must run after InitializeLogging, because the banner writes through Log, which is
            // null until that call assigns it.
            LogStartupInfo();
        }

        private static void InitializeLogging()
        {
            // The global log
            Log = new hpLog();

            string appName = Assembly.GetExecutingAssembly().GetName().Name;

            Log.Listeners.Add(new LogListenerTrace(Level.Information));
            
            Log.Listeners.Add(new LogListenerFile(
                Level.Information,
                appName, "MinLogLevel", appName + ".v1.log" ));
        }

        private static void LogStartupInfo()
        {
            Assembly a = Assembly.GetExecutingAssembly();

            Log.Information(    "---------------------------------------------------------------------------------------------------");
            Log.Information(    "Assembly Location  : {0}", a.Location);
            Log.Information("CommandLine:         {0}", Environment.CommandLine);
            Log.Information(    "Assembly Version   : {0}", a.GetName().Version);
            Log.Information(    "File Version       : {0}", FileVersionInfo.GetVersionInfo(a.Location).FileVersion);
            Log.Information(    "Assembly Timestamp : {0}", new FileInfo(a.Location).LastWriteTime);
            Log.Information(    "---------------------------------------------------------------------------------------------------");
        }
    }
}
