/*
 * Fans log messages out to a list of listeners. Each public level method funnels into the
 * synchronized private WriteLine. WriteLine first checks whether any listener's minimum level
 * admits the message; only then does it format the message, find the calling method on the stack
 * at depth m_nStackLevel, and build caller text from its type, name and signature. The level
 * methods are marked Conditional("TRACE"), so calls compiled without the TRACE symbol are removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace com.hp.siam
{
    public class hpLog
    {
        /// <summary>
        /// A listener receives a message when the message's level is at least listener.level, so
        /// each listener's level acts as a minimum threshold.
        /// </summary>
        public List<LogListener> Listeners = new List<LogListener>();  
        /// <summary>
        /// The stack frame reported as the caller, counted inside WriteLine: 0 is WriteLine, 1 is
        /// the public level method, and 2 is whoever called that method.
        /// </summary>
        private int m_nStackLevel = 2;

        /// <summary>
        /// Disabling inlining and optimization keeps each level method as its own stack frame, so
        /// the frame count in m_nStackLevel stays correct. Every level method carries the same
        /// attributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void TraceIn(string value)
        {
            WriteLine(Level.TraceIn, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void TraceIn(string value, params object[] objects)
        {
            WriteLine(Level.TraceIn, value, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void TraceIn()
        {
            // The parameterless trace methods log an empty message, so only the caller text
            // identifies the entry.
            WriteLine(Level.TraceIn, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void TraceOut(string value)
        {
            WriteLine(Level.TraceOut, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void TraceOut(string value, params object[] objects)
        {
            WriteLine(Level.TraceOut, value, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void TraceOut()
        {
            WriteLine(Level.TraceOut, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Verbose(string value)
        {
            WriteLine(Level.Verbose, value);

        }
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Verbose(string value, params object[] objects)
        {
            WriteLine(Level.Verbose, value, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Information(string value)
        {
            WriteLine(Level.Information, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Information(string value, params object[] objects)
        {
            WriteLine(Level.Information, value, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Warning(string value)
        {
            WriteLine(Level.Warning, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Warning(string value, params object[] objects)
        {
            WriteLine(Level.Warning, value, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Error(string value)
        {
            WriteLine(Level.Error, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Error(string value, params object[] objects)
        {
            WriteLine(Level.Error, value, objects);
        }


        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Diag(string value)
        {
            WriteLine(Level.Diag, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Diag(string value, params object[] objects)
        {
            WriteLine(Level.Diag, value, objects);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Critical(string value)
        {
            WriteLine(Level.Critical, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [Conditional("TRACE")]
        public void Critical(string value, params object[] objects)
        {
            WriteLine(Level.Critical, value, objects);
        }

        /// <summary>
        /// Accepts depths 1 to 5. Any other value, such as 0 or 6, leaves the depth unchanged and
        /// returns false.
        /// </summary>
        public bool SetStackLevel(int nLevel)
        {
            bool bDidItWork = false;

            if (nLevel > 0 && nLevel <= 5)
            {
                this.m_nStackLevel = nLevel;
                bDidItWork = true;
            }

            return bDidItWork;
        }

        /// <summary>
        /// Maps a type to its C# keyword spelling. Array, by-ref and pointer types recurse on their
        /// element type, so int[] gives "int[]" and a ref string parameter gives "string&amp;".
        /// Types not listed, such as decimal, fall back to FullName, for example "System.Decimal".
        /// </summary>
        static string FriendlyTypeName(Type type)
        {
            string result = null;
            if (type == null)
                throw new ArgumentNullException();
            if (type.IsArray)
                result = FriendlyTypeName(type.GetElementType()) + "[]";
            else if (type.IsByRef)
                result = FriendlyTypeName(type.GetElementType()) + "&";
            else if (type.IsPointer)
                result = FriendlyTypeName(type.GetElementType()) + "*";
            else if (type == typeof(void))
                result = "void";
            else if (type == typeof(string))
                result = "string";
            else if (type == typeof(char))
                result = "char";
            else if (type == typeof(bool))
                result = "bool";
            else if (type == typeof(sbyte))
                result = "sbyte";
            else if (type == typeof(short))
                result = "short";
            else if (type == typeof(int))
                result = "int";
            else if (type == typeof(long))
                result = "long";
            else if (type == typeof(byte))
                result = "byte";
            else if (type == typeof(ushort))
                result = "ushort";
            else if (type == typeof(uint))
                result = "uint";
            else if (type == typeof(ulong))
                result = "ulong";
            else if (type == typeof(IntPtr))
                result = "IntPtr";
            else if (type == typeof(UIntPtr))
                result = "UIntPtr";
            else if (type == typeof(float))
                result = "float";
            else if (type == typeof(double))
                result = "double";
            else if (type == typeof(object))
                result = "object";
            else
                result = type.FullName;
            return result;
        }

        /// <summary>
        /// Joins parameter types with commas and no spaces; for example, (string s, int[] a) gives
        /// "string,int[]", and no parameters give an empty string.
        /// </summary>
        static string FriendlyArgumentList(ParameterInfo[] args)
        {
            string result = string.Empty;
            if (args == null)
                throw new ArgumentNullException();
            foreach (ParameterInfo arg in args)
            {
                if (result.Length > 0)
                    result += ",";
                result += FriendlyTypeName(arg.ParameterType);
            }
            return result;
        }

        /// <summary>
        /// Produces the return type followed by the parameters, for example "void(string,int)".
        /// Constructors aren't MethodInfo, so they get null and the caller text ends in empty
        /// braces.
        /// </summary>
        static string MethodSignature(MethodBase methodBase)
        {
            string result = null;
            if (methodBase == null)
                throw new ArgumentNullException();
            if (methodBase is MethodInfo)
                result = FriendlyTypeName((methodBase as MethodInfo).ReturnType) + "(" + FriendlyArgumentList(methodBase.GetParameters()) + ")";
            return result;
        }


        /// <summary>
        /// Synchronized locks on this hpLog instance, so concurrent callers deliver whole entries
        /// to all listeners one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized | MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private void WriteLine(Level level, string value, params object[] objects)
        {
            bool shouldWrite = false;
            // The first pass only decides whether any listener wants this level. With no
            // listeners, or none at a low enough level, the call returns without formatting or
            // walking the stack.
            foreach (LogListener Listener in Listeners)
            {
                if (level >= Listener.level)
                {
                    shouldWrite = true;
                    break;
                }
            }
            if (shouldWrite)
            {
                try
                {
                    // Formatting happens only when arguments were passed, so a plain message
                    // containing braces is written as-is. A pattern such as "{1}" with one
                    // argument throws FormatException, and the raw pattern is kept behind a
                    // marker.
                    if (objects != null && objects.Length > 0)
                        value = String.Format(value, objects);
                }
                catch
                {
                    value = "*** MISMATCHED {}'s and args *** " + value;
                }

                string caller = "";
                // Captured once, so every listener gets the same timestamp, thread id and caller
                // for this entry.
                DateTime timeStamp = DateTime.Now;
                int threadId = NativeMethods.GetCurrentThreadId();
                // The depth assumes the call came through exactly one public level method. Any
                // extra wrapper in between adds a frame and shifts which method is reported.
                MethodBase callerMethod = new StackTrace().GetFrame(m_nStackLevel).GetMethod();

                caller = (callerMethod.ReflectedType.Name == null ? string.Empty : callerMethod.ReflectedType.Name) + "::" + callerMethod.Name;

                // The assembly name in brackets is added only when the caller isn't in the entry
                // assembly, giving for example "[Lib]Worker::Run{void(string)}".
                if (Assembly.GetEntryAssembly() != callerMethod.ReflectedType.Assembly)
                {
                    caller = "[" + callerMethod.ReflectedType.Assembly.GetName().Name + "]" + caller;
                }

                caller = caller + "{" + MethodSignature(callerMethod) + "}";

                // The second pass applies each listener's own threshold, so a listener set to
                // Warning skips an Information entry that another listener accepted.
                foreach (LogListener Listener in Listeners)
                {
                    if (level >= Listener.level)
                    {
                        Listener.WriteLine(level, timeStamp, threadId, caller, value);
                    }
                }
            }
        }
    }
}
