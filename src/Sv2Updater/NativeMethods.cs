using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Sv2Updater
{
    /// <summary>
    /// Windows API calls.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessageWindows(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sends a message to a window. Only Windows has user32: elsewhere (the '/' path, as in
        /// NetworkUpdaterUI) the message is not sent and zero is returned.
        /// </summary>
        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (Path.DirectorySeparatorChar != '\\')
            {
                return IntPtr.Zero;
            }

            return SendMessageWindows(hWnd, msg, wParam, lParam);
        }
    }
}
