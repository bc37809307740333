/*
 * Flashes, or stops flashing, a WPF window's caption and taskbar button through the Win32
 * FlashWindowEx call. Both public methods build the same FLASHWINFO through Flash and differ only
 * in flags, count and interval.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SmartCampus.ClassInfo
{
    /// <summary>
    /// 任务栏闪烁（FlashWindowEx）
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Sequential layout keeps the field order the native function reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        private static void Flash(Window window, uint flags, uint count, uint timeoutMs)
        {
            // Before the window has a native handle, Handle is IntPtr.Zero and nothing flashes.
            FLASHWINFO info = new FLASHWINFO
            {
                hwnd = new WindowInteropHelper(window).Handle,
                dwFlags = flags,
                uCount = count,
                dwTimeout = timeoutMs,
            };
            // cbSize is measured with Marshal.SizeOf, which gives the unmanaged struct size
            // FlashWindowEx checks.
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }

        public static void FlashWindow(Window window, uint count, uint timeoutMs)
        {
            // count is the number of flashes and timeoutMs the interval between them; 0 uses the
            // cursor blink rate.
            Flash(window, FLASHW_ALL, count, timeoutMs);
        }

        public static void StopFlashingWindow(Window window)
        {
            // FLASHW_STOP returns the window to its normal state.
            Flash(window, FLASHW_STOP, 0, 0);
        }
    }
}
