using System;

namespace MiveTra.Base
{
    /// <summary>
    /// A window message as received by the <see cref="WindowMessageReceiver"/>.
    /// </summary>
    public class WindowMessage
    {
        private WindowMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            HWnd = hWnd;
            Msg = msg;
            WParam = wParam;
            LParam = lParam;
        }

        /// <summary>
        /// Creates a window message.
        /// </summary>
        public static WindowMessage Create(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return new WindowMessage(hWnd, msg, wParam, lParam);
        }

        public IntPtr HWnd { get; private set; }

        public int Msg { get; private set; }

        public IntPtr WParam { get; private set; }

        public IntPtr LParam { get; private set; }
    }
}
