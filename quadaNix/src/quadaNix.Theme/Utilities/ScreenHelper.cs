using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace quadaNix.Theme.Utilities
{
    /// <summary>
    /// Sizes of the primary screen in device-independent units, and the system's display scaling.
    /// </summary>
    public static class ScreenHelper
    {
        /// <summary>
        /// GetDeviceCaps index of the horizontal pixels per inch.
        /// </summary>
        private const int LOGPIXELSX = 88;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public static double GetLogicalHeight()
        {
            return SystemParameters.PrimaryScreenHeight;
        }

        public static double GetLogicalWidth()
        {
            return SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// The display scaling as a factor of 96 pixels per inch: 1, 1.25, 1.5 ...
        /// </summary>
        public static double GetScalingRatio()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                return GetDeviceCaps(hdc, LOGPIXELSX) / 96.0;
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }
    }
}
