/*
 * Wraps three LicenseClient.dll exports in guards that catch only EntryPointNotFoundException,
 * which the runtime throws when the loaded DLL has no export of that name. Any other failure, such
 * as a DLL that cannot be found at all, reaches the caller unchanged.
 */
using System;
using System.Runtime.InteropServices;
using MiveTra.Base.Logging;

namespace MiveTra.Connectors.LicenseServer
{
    /// <summary>
    /// The exports that only newer LicenseClient.dll versions have. An older DLL lacks them: that is
    /// logged and the call returns -1.
    /// </summary>
    internal static class NativeMethodsV2Caller
    {
        internal static int GetState(ILogger logger, string id)
        {
            try
            {
                return NativeMethodsV2.getState(id);
            }
            catch (EntryPointNotFoundException ex)
            {
                // Logs on every call, since nothing records that the export is absent.
                logger.Error("LicenseClient.dll has no getState", ex);
                return -1;
            }
        }

        internal static short InsertCode(ILogger logger, string id, string serial, ref short result2)
        {
            try
            {
                // On the fallback path, result2 keeps the value the caller passed in.
                return NativeMethodsV2.insertCode(id, serial, ref result2);
            }
            catch (EntryPointNotFoundException ex)
            {
                logger.Error("LicenseClient.dll has no insertCode", ex);
                return -1;
            }
        }

        internal static short SetTestEndDate(ILogger logger, string id, long cryptDate)
        {
            try
            {
                return NativeMethodsV2.setTestEndDate(id, cryptDate);
            }
            catch (EntryPointNotFoundException ex)
            {
                logger.Error("LicenseClient.dll has no setTestEndDate", ex);
                return -1;
            }
        }

        /// <summary>
        /// Kept apart so that an older DLL fails only at the call, inside the guards above.
        /// </summary>
        private static class NativeMethodsV2
        {
            /// <summary>
            /// Cdecl has to match the calling convention of the native exports. Strings are
            /// marshalled as ANSI, and BestFitMapping false keeps characters with no ANSI
            /// equivalent from being swapped for similar-looking ones.
            /// </summary>
            [DllImport(NativeMethods.LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
            internal static extern int getState(string id);

            [DllImport(NativeMethods.LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
            internal static extern short insertCode(string id, string serial, ref short result2);

            /// <summary>
            /// The long parameter crosses as a 64-bit integer.
            /// </summary>
            [DllImport(NativeMethods.LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
            internal static extern short setTestEndDate(string id, long cryptDate);
        }
    }
}
