using System;
using System.Runtime.InteropServices;

namespace DrateZa
{
    /// <summary>
    /// Hides the console window that the console-subsystem program starts with, for window mode.
    /// </summary>
    public static class Win32
    {
        private const int SW_HIDE = 0;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void HideConsoleWindow()
        {
            IntPtr handle = GetConsoleWindow();
            if (handle != IntPtr.Zero)
            {
                ShowWindow(handle, SW_HIDE);
            }
        }
    }
}
