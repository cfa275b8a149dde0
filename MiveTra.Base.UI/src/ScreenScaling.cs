using System;
using System.Windows;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// This class provides global auto scaling factors that depend on the diagonal of the primary screen.
    /// Note that the auto scaling factor is 1 as long as the diagonal is not set. This allows it to be used
    /// even in applications that don't use it.
    /// </summary>
    public static class ScreenScaling
    {
        /// <summary>
        /// GDI GetDeviceCaps indexes for the logical pixels per inch across the screen's width and
        /// height.
        /// </summary>
        private const int LogPixelsX = 88;
        private const int LogPixelsY = 90;

        /// <summary>
        /// Width of aspect ratio, if 0 get Monitor width from System Params
        /// </summary>
        public static int AspectRatioWidth { get; set; }
        /// <summary>
        /// Height of aspect ratio, if 0, get Monitor height from System Params
        /// </summary>
        public static int AspectRatioHeight { get; set; }
        /// <summary>
        /// Monitor diagonal
        /// </summary>
        public static double ScreenDiagonal { get; set; }

        /// <summary>
        /// Vertical scale factor
        /// </summary>
        public static double ScaleFactorVertical
        {
            get
            {
                // A negative diagonal is treated the same as an unset one.
                if (ScreenDiagonal > 0)
                {
                    // Only the ratio of the two sides matters, so 16:9 and 1920:1080 give the same
                    // result. A 0 takes that side from the primary screen's logical size.
                    double width = AspectRatioWidth == 0 ? SystemParameters.PrimaryScreenWidth : AspectRatioWidth;
                    double height = AspectRatioHeight == 0 ? SystemParameters.PrimaryScreenHeight : AspectRatioHeight;

                    // physical height of the screen:
                    double d = height*ScreenDiagonal*(1/Math.Sqrt(Math.Pow(height, 2) + Math.Pow(width, 2)));

                    // height of the screen in logical pixels:
                    double h = SystemParameters.PrimaryScreenHeight;

                    // For example, with a 4:3 ratio and a diagonal of 20, the physical height is
                    // 3*20/5 = 12 in the diagonal's unit. The factor rises with the logical height
                    // and falls with the physical height.
                    return 0.010936132983377077 * h / d;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Horizontal scale factor.
        /// </summary>
        public static double ScaleFactorHorizontal
        {
            get
            {
                if (ScreenDiagonal > 0)
                {
                    double width = AspectRatioWidth == 0 ? SystemParameters.PrimaryScreenWidth : AspectRatioWidth;
                    double height = AspectRatioHeight == 0 ? SystemParameters.PrimaryScreenHeight : AspectRatioHeight;

                    // physical width of the screen:
                    double d = width * ScreenDiagonal * (1 / Math.Sqrt(Math.Pow(height, 2) + Math.Pow(width, 2)));

                    // width of the screen in logical pixels:
                    double h = SystemParameters.PrimaryScreenWidth;

                    // With the same 4:3 ratio and diagonal 20, the physical width is 4*20/5 = 16.
                    return 0.010936132983377077 * h / d;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// This is read once at type initialization, so later DPI changes are not seen. Dividing by
        /// 96 gives 1.0 at 96 DPI and 1.25 at 120 DPI.
        /// </summary>
        private static readonly double _DpiX = NativeMethods.GetDeviceCaps(NativeMethods.GetDC(IntPtr.Zero), LogPixelsX) / 96.0;
        private static readonly double _DpiY = NativeMethods.GetDeviceCaps(NativeMethods.GetDC(IntPtr.Zero), LogPixelsY) / 96.0;

        public static double DpiX { get { return _DpiX; } }

        public static double DpiY { get { return _DpiY; } }
    }
}
