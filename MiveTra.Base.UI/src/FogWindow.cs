/*
 * Dims a WPF window in one or both of two ways: it lays a native layered, semi-transparent window
 * over it, or it fills Rectangles flagged with the FogRegion attached property with a theme color.
 * Create picks the ways from FogWindowDimming, builds the native window through CreateFogWindow
 * and wraps the matching cleanup in a FogWindowHandler. The handler's Close destroys the native
 * window, unregisters its class and sets the region fills to transparent. _FogRegions is static
 * and shared by every Create call, and rectangles are only ever added to it.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// wpf version of the interface IFogWindowHandler
    /// </summary>
    internal class FogWindowHandler : IFogWindowHandler
    {
        /// <summary>
        /// Set to null once it has run, so Close acts only once per handler.
        /// </summary>
        private Action _UndoAction;

        /// <summary>
        /// Rejecting null here guarantees that the first Close has an action to run.
        /// </summary>
        internal FogWindowHandler(Action undoAction)
        {
            if (undoAction == null)
            {
                throw new ArgumentNullException("undoAction");
            }
            _UndoAction = undoAction;
        }

        public void Close()
        {
            if (_UndoAction == null)
            {
                return;
            }
            _UndoAction();
            // This is cleared only after the action returns, so if the action throws, a later
            // Close runs it again.
            _UndoAction = null;
        }
    }

    /// <summary>
    /// only wrapper to native functions
    /// </summary>
    public static class FogWindow
    {
        #region fields

        private static readonly Logging.ILogger _Logger = Logging.LogManager.GetLogger(typeof(FogWindow));

        /// <summary>
        /// Holds every Rectangle whose FogRegion was set to true. Create fills all of them and the
        /// undo action clears all of them, including ones added after Create.
        /// </summary>
        private static readonly List<UIElement> _FogRegions = new List<UIElement>();


        // the delegate is kept in a static field so it is not collected while the native window class uses it
        // do not change!!!
        private static readonly NativeMethods.WndProc _StaticWndProcDelegate = CustomWndProc;

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyWindow(IntPtr hWnd);

        #endregion

        #region fog region (attached property)

        // huge regions should not be dimmed with transparency (it would consume too much memory)
        // solid background is introduced here for this purpose

        public static readonly DependencyProperty FogRegionProperty =
                DependencyProperty.RegisterAttached("FogRegion", typeof(bool), typeof(FogWindow),
                        new FrameworkPropertyMetadata(false, OnFogRegionChanged));

        /// <summary>
        /// A null object reads as false instead of throwing.
        /// </summary>
        public static bool GetFogRegion(DependencyObject obj)
        {
            return obj != null && (bool)obj.GetValue(FogRegionProperty);
        }

        /// <summary>
        /// A null object is ignored.
        /// </summary>
        public static void SetFogRegion(DependencyObject obj, bool value)
        {
            if (obj != null)
            {
                obj.SetValue(FogRegionProperty, value);
            }
        }

        /// <summary>
        /// Only changes to true are acted on, and only Rectangle targets are kept. Setting the
        /// property back to false leaves the rectangle in the list, and a true, false, true
        /// sequence adds it twice.
        /// </summary>
        private static void OnFogRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                return;
            }
            Rectangle rect = d as Rectangle;
            if (rect != null)
            {
                _FogRegions.Add(rect);
            }
        }

        #endregion

        /// <summary>
        /// Create a new fog window above specified window.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="style"></param>
        /// <param name="window">window to dim</param>
        /// <returns>handler object</returns>
        public static IFogWindowHandler Create(FogWindowMode mode, FogWindowStyle style, Window window, FogWindowDimming dimming)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }

            Action action = null;

            // Stays zero when the dimming mode excludes the native window; the undo action then
            // skips native cleanup.
            IntPtr fogWindow = IntPtr.Zero;

            if (dimming == FogWindowDimming.DimmingAll || dimming == FogWindowDimming.DimmingWindowOnly)
            {
                fogWindow = CreateFogWindow(mode, style, window);
            }

            // The closure captures fogWindow, window and dimming, so the handler undoes exactly
            // what this call set up. Region fills are reset to transparent rather than to their
            // previous brush.
            action = () =>
                     {
                         if (fogWindow != IntPtr.Zero)
                         {
                             if (_Logger.IsDebugEnabled)
                             {
                                 _Logger.Debug("FogWindow () remove");
                             }
                             DestroyWindow(fogWindow);
                             // The class is unregistered with the owner window's handle, the same
                             // value CreateFogWindow used as hInstance, so a later call can
                             // register it again.
                             bool unregistered = NativeMethods.UnregisterClassW("fogwindow", new WindowInteropHelper(window).Handle);
                         }
                         if (dimming == FogWindowDimming.DimmingAll || dimming == FogWindowDimming.DimmingRegionsOnly)
                         {
                             foreach (Rectangle rect in _FogRegions)
                             {
                                 rect.Fill = new SolidColorBrush(Colors.Transparent);
                             }
                         }
                     };

            // Region dimming applies for DimmingAll and DimmingRegionsOnly.
            if (dimming == FogWindowDimming.DimmingAll || dimming == FogWindowDimming.DimmingRegionsOnly)
            {
                foreach (Rectangle rect in _FogRegions)
                {
                    if (style == FogWindowStyle.Light)
                    {
                        // Light style looks up LightTransparencyColor from the window's resources;
                        // any other style uses NormalTransparencyColor.
                        rect.Fill = new SolidColorBrush((Color)window.TryFindResource(UI.Themes.Resources.InternalKeys.LightTransparencyColor));
                    }
                    else
                    {
                        rect.Fill = new SolidColorBrush((Color)window.TryFindResource(UI.Themes.Resources.InternalKeys.NormalTransparencyColor));
                    }
                }
            }

            return new FogWindowHandler(action);
        }

        /// <summary>
        /// create fog window
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="style"></param>
        /// <param name="window"></param>
        private static IntPtr CreateFogWindow(FogWindowMode mode, FogWindowStyle style, Window window)
        {
            IntPtr result = IntPtr.Zero;
            int hresult = 0;
            bool ret = false;

            // Logical dpi divided by 96 converts WPF device-independent units to pixels. For
            // example, at 144 dpi the factor is 1.5, so a Left of 100 becomes 150 pixels.
            IntPtr dc = NativeMethods.GetDC(IntPtr.Zero);
            double scaleFactorX = (double)NativeMethods.GetDeviceCaps(dc, NativeMethods.LOGPIXELSX) / 96;
            double scaleFactorY = (double)NativeMethods.GetDeviceCaps(dc, NativeMethods.LOGPIXELSY) / 96;

            // register winproc and stuff
            NativeMethods.WNDCLASS wndc = new NativeMethods.WNDCLASS();
            // This class name must match the one used in CreateWindowEx and in UnregisterClassW in
            // Create.
            wndc.lpszClassName = "fogwindow";
            if (style == FogWindowStyle.Light)
            {
                wndc.hbrBackground = (IntPtr)23;
            }
            else
            {
                wndc.hbrBackground = (IntPtr)10;
            }
            // hInstance is the owner window's handle, and UnregisterClassW must pass the same
            // value.
            wndc.hInstance = new WindowInteropHelper(window).Handle;
            wndc.lpfnWndProc = _StaticWndProcDelegate;

            ushort regResult = NativeMethods.RegisterClassW(ref wndc);
            // The last error is read right after the P/Invoke so no later call can overwrite it.
            int err = Marshal.GetLastWin32Error();
            // A failure caused only by the class already being registered is accepted and the
            // existing class is reused; any other failure throws.
            if (regResult == 0 && err != 0x582) // ERROR_CLASS_ALREADY_EXISTS
            {
                throw new NotSupportedException("Could not register window class");
            }

            // create the window
            if (window.WindowState == WindowState.Maximized)
            {
                // A maximized owner is covered across the whole work area, which WPF reports in
                // device-independent units and which is scaled to pixels here.
                result = NativeMethods.CreateWindowEx(0, "fogwindow", "",
                        0, (int)(SystemParameters.WorkArea.Left * scaleFactorX),
                        (int)(SystemParameters.WorkArea.Top * scaleFactorY), (int)(SystemParameters.WorkArea.Width * scaleFactorX),
                        (int)(SystemParameters.WorkArea.Height * scaleFactorY), IntPtr.Zero, IntPtr.Zero,
                        new WindowInteropHelper(window).Handle, IntPtr.Zero);
            }
            else
            {
                // Otherwise the fog window takes the owner's position and actual size, scaled to
                // pixels.
                result = NativeMethods.CreateWindowEx(0, "fogwindow", "",
                        0, (int)(window.Left * scaleFactorX),
                        (int)(window.Top * scaleFactorX), (int)(window.ActualWidth * scaleFactorX),
                        (int)(window.ActualHeight * scaleFactorY), IntPtr.Zero, IntPtr.Zero,
                        new WindowInteropHelper(window).Handle, IntPtr.Zero);
            }

            // A zero handle means creation failed, and the Win32 error code becomes the exception.
            if (result == IntPtr.Zero)
            {
                hresult = Marshal.GetLastWin32Error();
                throw new System.ComponentModel.Win32Exception(hresult);
            }

            // set transparent style
            hresult = NativeMethods.SetWindowLong(result, NativeMethods.GWL_EXSTYLE, NativeMethods.GetWindowLong(result, NativeMethods.GWL_EXSTYLE) | NativeMethods.WS_EX_LAYERED);
            // Replacing the style with 0 drops caption and border bits, so only the class
            // background shows. WS_EX_LAYERED, added just above, is what lets the alpha of 150 out
            // of 255 set next take effect.
            hresult = NativeMethods.SetWindowLong(result, NativeMethods.GWL_STYLE, 0);

            // set the transparency mode
            ret = NativeMethods.SetLayeredWindowAttributes(result, 0, 150, NativeMethods.LWA_ALPHA);


            // With a debugger attached, WS_EX_TRANSPARENT lets mouse input pass through the fog to
            // the windows beneath it.
            if (Debugger.IsAttached)
            {
                hresult = NativeMethods.SetWindowLong(result, NativeMethods.GWL_EXSTYLE, NativeMethods.GetWindowLong(result, NativeMethods.GWL_EXSTYLE) | NativeMethods.WS_EX_TRANSPARENT);
            }

            // The topmost flag follows the mode: it is set for FogWindowMode.Topmost and cleared
            // otherwise.
            TopmostHelper.ChangeTopmostFlagOfWindow(result, mode == FogWindowMode.Topmost);
            // Disabling the fog window stops it from taking keyboard and mouse input itself.
            ret = NativeMethods.EnableWindow(result, false);
            // The window is shown without activating it, so focus stays where it was. ShowWindow
            // returns true when the window was already visible, which is what the log below
            // reports.
            ret = NativeMethods.ShowWindow(result, NativeMethods.ShowWindowCommands.ShowNoActivate);

            if (ret)
            {
                _Logger.Debug("The window was previously visible.");
            }

            return result;
        }

        /// <summary>
        /// custom wndproc method
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private static IntPtr CustomWndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Every message goes to default processing. The delegate that reaches this method is
            // the one held in _StaticWndProcDelegate.
            return NativeMethods.DefWindowProcW(hWnd, msg, wParam, lParam);
        }
    }
}
