using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;
using MiveTra.Base.UI.Windows;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// Per-thread services of the UI (dialog manager, language manager, hyphenator), the active
    /// window, and attached properties that adjust windows and text blocks.
    /// </summary>
    /// <remarks>
    /// The static initialisation uses WindowsBase types only (PropertyMetadata), so that code that
    /// only reads the thread slots also runs where PresentationFramework cannot be loaded.
    /// </remarks>
    public static class UIAdjustments
    {
        #region Fields

        /// <summary>
        /// Configuration value that holds the screen diagonal (in inches) for ScreenScaling.
        /// </summary>
        public const string ScreenDiagonalConfigPath = "/Config/Software/Base/Screen/@Diagonal";

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(UIAdjustments));

        [ThreadStatic]
        private static IDialogManager _CurrentThreadDialogManager;

        [ThreadStatic]
        private static ILanguageManager _CurrentThreadLanguageManager;

        [ThreadStatic]
        private static IHyphenator _CurrentThreadHyphenator;

        #endregion

        #region Thread slots

        /// <summary>
        /// The dialog manager of this thread; the last DialogManager constructed on it.
        /// </summary>
        public static IDialogManager CurrentThreadDialogManager
        {
            get { return _CurrentThreadDialogManager; }
            set { _CurrentThreadDialogManager = value; }
        }

        /// <summary>
        /// The language manager of this thread; the last LanguageManager constructed on it.
        /// </summary>
        public static ILanguageManager CurrentThreadLanguageManager
        {
            get { return _CurrentThreadLanguageManager; }
            set { _CurrentThreadLanguageManager = value; }
        }

        /// <summary>
        /// The hyphenator of this thread; the last Hyphenator constructed on it.
        /// </summary>
        public static IHyphenator CurrentThreadHyphenator
        {
            get { return _CurrentThreadHyphenator; }
            set { _CurrentThreadHyphenator = value; }
        }

        #endregion

        #region ActiveWindow

        /// <summary>
        /// The active window of the application, else its main window; null without application.
        /// </summary>
        public static System.Windows.Window ActiveWindow
        {
            get
            {
                var application = Application.Current;
                if (application == null)
                {
                    return null;
                }
                return application.Windows.OfType<System.Windows.Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
            }
        }

        #endregion

        #region Screen scaling

        /// <summary>
        /// Sets ScreenScaling.ScreenDiagonal from the configuration value ScreenDiagonalConfigPath.
        /// A missing value leaves the diagonal as it is; a value that is no number is logged.
        /// </summary>
        public static void InitScreenScaling(IConfigManager configManager, IErrorHandler errorHandler)
        {
            if (configManager == null)
            {
                throw new ArgumentNullException("configManager");
            }
            string value;
            try
            {
                value = configManager.GetValue(ScreenDiagonalConfigPath);
            }
            catch (Exception ex)
            {
                _Logger.Warn("Screen diagonal not configured (" + ScreenDiagonalConfigPath + ")", ex);
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            double diagonal;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out diagonal))
            {
                ScreenScaling.ScreenDiagonal = diagonal;
            }
            else
            {
                _Logger.WarnFormat("Screen diagonal '{0}' is no number", value);
            }
        }

        /// <summary>
        /// Scales a window by the ScreenScaling factors (as LayoutTransform of its content).
        /// </summary>
        public static void SetScaleWindow(DependencyObject obj, bool value)
        {
            obj.SetValue(ScaleWindowProperty, value);
        }

        public static bool GetScaleWindow(DependencyObject obj)
        {
            return (bool)obj.GetValue(ScaleWindowProperty);
        }

        public static readonly DependencyProperty ScaleWindowProperty =
            DependencyProperty.RegisterAttached("ScaleWindow", typeof(bool), typeof(UIAdjustments), new PropertyMetadata(false, OnScaleWindowChanged));

        private static void OnScaleWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as System.Windows.Window;
            if (window != null)
            {
                // a window takes no LayoutTransform itself, so its content is scaled, once it has one
                window.Loaded -= OnScaledWindowLoaded;
                window.Loaded += OnScaledWindowLoaded;
                ApplyScale(window.Content as FrameworkElement, (bool)e.NewValue);
                return;
            }
            ApplyScale(d as FrameworkElement, (bool)e.NewValue);
        }

        private static void OnScaledWindowLoaded(object sender, RoutedEventArgs e)
        {
            var window = (System.Windows.Window)sender;
            ApplyScale(window.Content as FrameworkElement, GetScaleWindow(window));
        }

        private static void ApplyScale(FrameworkElement element, bool scale)
        {
            if (element == null)
            {
                return;
            }
            element.LayoutTransform = scale
                ? new ScaleTransform(ScreenScaling.ScaleFactorHorizontal, ScreenScaling.ScaleFactorVertical)
                : Transform.Identity;
        }

        #endregion

        #region DisplayMode

        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.RegisterAttached("DisplayMode", typeof(DisplayMode), typeof(UIAdjustments), new PropertyMetadata(DisplayMode.NotSet));

        #endregion

        #region Text blocks

        /// <summary>
        /// True when the text of the text block is shortened (by a converter or by trimming).
        /// </summary>
        public static readonly DependencyProperty IsTextTrimmedProperty =
            DependencyProperty.RegisterAttached("IsTextTrimmed", typeof(bool), typeof(UIAdjustments), new PropertyMetadata(false));

        public static void SetIsTextTrimmed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTextTrimmedProperty, value);
        }

        /// <summary>
        /// Puts the text of a text block through the current thread's hyphenator, in the culture
        /// of the text block's language, whenever the text changes.
        /// </summary>
        public static readonly DependencyProperty UseHyphenationProperty =
            DependencyProperty.RegisterAttached("UseHyphenation", typeof(bool), typeof(UIAdjustments), new PropertyMetadata(false, OnUseHyphenationChanged));

        public static void SetUseHyphenation(DependencyObject obj, bool value)
        {
            obj.SetValue(UseHyphenationProperty, value);
        }

        private static void OnUseHyphenationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            var descriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            if ((bool)e.NewValue)
            {
                descriptor.AddValueChanged(textBlock, OnHyphenatedTextChanged);
                Hyphenate(textBlock);
            }
            else
            {
                descriptor.RemoveValueChanged(textBlock, OnHyphenatedTextChanged);
            }
        }

        private static void OnHyphenatedTextChanged(object sender, EventArgs e)
        {
            Hyphenate((TextBlock)sender);
        }

        private static void Hyphenate(TextBlock textBlock)
        {
            var hyphenator = CurrentThreadHyphenator;
            if (hyphenator == null || string.IsNullOrEmpty(textBlock.Text))
            {
                return;
            }
            string hyphenated = hyphenator.GetString(textBlock.Text, textBlock.Language.GetEquivalentCulture());
            if (hyphenated != textBlock.Text)
            {
                // SetCurrentValue keeps a binding on Text alive.
                textBlock.SetCurrentValue(TextBlock.TextProperty, hyphenated);
            }
        }

        /// <summary>
        /// Shows the full text as tool tip while the text block has to trim it.
        /// </summary>
        public static readonly DependencyProperty AutomaticToolTipProperty =
            DependencyProperty.RegisterAttached("AutomaticToolTip", typeof(bool), typeof(UIAdjustments), new PropertyMetadata(false, OnAutomaticToolTipChanged));

        public static void SetAutomaticToolTip(DependencyObject obj, bool value)
        {
            obj.SetValue(AutomaticToolTipProperty, value);
        }

        private static void OnAutomaticToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                textBlock.SizeChanged += OnAutomaticToolTipSizeChanged;
                UpdateAutomaticToolTip(textBlock);
            }
            else
            {
                textBlock.SizeChanged -= OnAutomaticToolTipSizeChanged;
            }
        }

        private static void OnAutomaticToolTipSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAutomaticToolTip((TextBlock)sender);
        }

        private static void UpdateAutomaticToolTip(TextBlock textBlock)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            bool trimmed = textBlock.TextTrimming != TextTrimming.None && textBlock.DesiredSize.Width > textBlock.ActualWidth;
            SetIsTextTrimmed(textBlock, trimmed);
            textBlock.ToolTip = trimmed ? textBlock.Text : null;
        }

        #endregion
    }
}
