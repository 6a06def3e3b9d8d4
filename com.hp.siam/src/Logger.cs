/*
 * Instance wrapper whose lowercase methods pass each message, or each format pattern with its
 * arguments, straight to the shared Global.Log object. Constructing any Logger sets that shared
 * object's stack level to 2, which affects every other caller that logs through it.
 */
using System;

namespace com.hp.siam
{
    public class Logger : IDisposable
    {
        /// <summary>
        /// State's static logger field creates one of these, so this constructor runs the first
        /// time State is used.
        /// </summary>
        public Logger()
        {
            Global.Log.SetStackLevel(2);
        }
        /// <summary>
        /// Standard dispose pattern. Dispose(bool) does no work here but lets a subclass release
        /// its own resources, and SuppressFinalize skips any finalizer once the object is disposed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void tracein()
        {
            Global.Log.TraceIn();
        }
        public void tracein(string s)
        {
            Global.Log.TraceIn(s);
        }
        public void tracein(string pattern, params object[] args)
        {
            Global.Log.TraceIn(pattern, args);
        }
        public void traceout()
        {
            Global.Log.TraceOut();
        }
        public void traceout(string s)
        {
            Global.Log.TraceOut(s);
        }
        public void traceout(string pattern, params object[] args)
        {
            Global.Log.TraceOut(pattern, args);
        }

        public void verbose(string s)
        {
            Global.Log.Verbose(s);
        }
        public void verbose(string pattern, params object[] args)
        {
            Global.Log.Verbose(pattern, args);
        }

        public void information(string s)
        {
            Global.Log.Information(s);
        }
        public void information(string pattern, params object[] args)
        {
            Global.Log.Information(pattern, args);
        }

        public void warning(string s)
        {
            Global.Log.Warning(s);
        }
        public void warning(string pattern, params object[] args)
        {
            Global.Log.Warning(pattern, args);
        }

        public void error(string s)
        {
            Global.Log.Error(s);
        }
        public void error(string pattern, params object[] args)
        {
            Global.Log.Error(pattern, args);
        }
    }
}
