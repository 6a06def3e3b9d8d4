/*
 * Declares the enumerations used across the framework for log levels, directive kinds, item and
 * document outcomes and functional-state flags. It also declares P/Invoke imports from advapi32
 * and kernel32 for reading registry values and for getting the native thread id. A registry read
 * goes open, query, close, and each handle that RegOpenKeyEx returns has to be passed to
 * RegCloseKey.
 */
using com.hp.siam.models;

namespace com.hp.siam
{
    public enum Level : uint
    {
        /// <summary>
        /// Values rise with severity, and Never sits at 99, between Diag and Critical.
        /// </summary>
        TraceIn = 0,
        TraceOut = 1,
        Verbose = 2,
        Information = 3,
        Warning = 4,
        Error = 5,
        Diag = 6,
        Never = 99,
        Critical = 100
    }

    public enum LogLevel
    {
        /// <summary>
        /// These numbers run opposite to Level, so the two enums cannot be cast into each other:
        /// Level.Error (5) cast to LogLevel gives TraceOut.
        /// </summary>
        TraceIn = 6,
        TraceOut = 5,
        Verbose = 4,
        Information = 3,
        Warn = 2,
        Error = 1
    }

    public enum SiamRequestDirectiveType
    {
        Any = 0,
        /// <summary>
        /// Get, Put and Exec share their numbers with the matching response types, so a cast maps
        /// Put (2) to PutResponse (2).
        /// </summary>
        Get = 1,
        Put = 2,
        Exec = 3
    }

    public enum SiamResponseDirectiveType
    {
        Any = 0,
        GetResponse = 1,
        PutResponse = 2,
        ExecResponse = 3
    }

    public enum ItemDispositionCode
    {
        Success = 0,
        FailedItemNotKnown = 1,
        FailedNoPermission = 2,
        FailedIncorrectType = 3,
        FailedWriteNotAllowed = 4,
        FailedTimeout = 5,
        FailedSystemError = 6,
        FailedNotSupported = 7,
        FailedConnectionError = 8,
        FailedOther = 999
    }

    public enum DocumentDispositionCode
    {
        Success = 0,
        FailedParserError = 1,
        FailedSecurityError = 2,
        FailedEmptyObject = 3,
        FailedUnexpectedDirective = 4,
        FailedInterfaceNotAllowed = 5,
        FailedWithRollback = 6,
        FailedRollbackNotSupported = 7,
    }

    [System.Flags]
    internal enum FunctionalState
    {
        /// <summary>
        /// Unmanaged is zero and means that no bit is set. Each disabled value is its own bit and
        /// can be combined with Managed; for example, Managed | I2Disabled is 0x5.
        /// </summary>
        Unmanaged = 0x00000000,
        Managed = 0x00000001,

        I1Disabled = 0x00000002,
        I2Disabled = 0x00000004,
        I3Disabled = 0x00000008,
        I4Disabled = 0x00000010,
        I5Disabled = 0x00000020
    }

    /// <summary>
    /// Provides access to the native methods wraped by the framework.
    /// </summary>
    internal static class NativeMethods
    {
        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern uint RegOpenKeyEx(
            System.UIntPtr hKey,
            string subKey,
            uint ulOptions,
            int samDesired,
            out System.UIntPtr hkResult);


        /// <summary>
        /// lpcbData passes in the byte size of lpData and comes back holding the number of bytes
        /// written; with the Unicode charset, string values arrive as UTF-16 bytes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern uint RegQueryValueEx(
            System.UIntPtr hKey,
            string lpValueName,
            System.UIntPtr lpReserved,
            out uint lpType,
            [System.Runtime.InteropServices.Out] byte[] lpData,
            ref uint lpcbData);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        internal static extern uint RegCloseKey(
            System.UIntPtr hKey);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();
    }
}
