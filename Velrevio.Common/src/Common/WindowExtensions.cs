using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Velrevio.Common
{
    public static class WindowExtensions
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        /// <summary>
        /// Flashes both the caption and the taskbar button.
        /// </summary>
        private const uint FLASHW_ALL = 3;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Flashes the window's caption and taskbar button the given number of times.
        /// </summary>
        public static void FlashWindow(this Window window, int count)
        {
            // dwTimeout 0 uses the cursor blink rate. A negative count wraps to a very large
            // unsigned number.
            var info = new FLASHWINFO { hwnd = new WindowInteropHelper(window).Handle, dwFlags = FLASHW_ALL, uCount = (uint)count };
            // cbSize must hold the struct size before the call.
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }
    }
}
