using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace MiveTra.Connectors.LicenseServer
{
    /// <summary>
    /// kernel32, user32 and the exports of the licence server's LicenseClient.dll. The DLL is loaded by
    /// its full path first (<see cref="LoadLibrary"/>), so the imports below bind to that module.
    /// </summary>
    internal static class NativeMethods
    {
        internal const string LicenseClient = "LicenseClient.dll";

        #region kernel32

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// The handle of a loaded library; releasing it frees the library.
        /// </summary>
        internal sealed class LibraryHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            internal LibraryHandle(IntPtr handle, bool ownsHandle)
                : base(ownsHandle)
            {
                SetHandle(handle);
            }

            protected override bool ReleaseHandle()
            {
                return FreeLibrary(handle);
            }
        }

        #endregion

        #region user32

        /// <summary>
        /// Returns the id of a named window message, or 0 where user32 is not there (so the type still loads).
        /// </summary>
        internal static uint RegisterWindowMessage(string lpString)
        {
            try
            {
                return NativeRegisterWindowMessage(lpString);
            }
            catch (DllNotFoundException)
            {
                return 0;
            }
            catch (EntryPointNotFoundException)
            {
                return 0;
            }
        }

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint NativeRegisterWindowMessage(string lpString);

        #endregion

        #region LicenseClient.dll

        [DllImport(LicenseClient, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int authenticate(byte[] challenge, byte[] result);

        [DllImport(LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
        internal static extern short check_n(string name, string id, string parentId, string level, int days, int arg, ref short count);

        [DllImport(LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
        internal static extern short checkout(string id);

        [DllImport(LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
        internal static extern short hide(string id);

        [DllImport(LicenseClient, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, BestFitMapping = false)]
        internal static extern short setCode(string id);

        #endregion
    }
}
