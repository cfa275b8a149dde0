/*
 * Shows the balloon's content in a popup next to a placement target, framed by a border coloured
 * by device state. Everything runs through IsOpen: its change callback calls UpdatePopup, which
 * copies the plain settings onto the popup only when opening, so changes made while open wait for
 * the next opening. The close button, the popup's Closed event and the auto-close timer all close
 * the balloon by setting IsOpen to false, which goes back through the same path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

using MiveTra.Base.UI.Themes.Resources;

namespace MiveTra.Base.UI.Controls
{
    /// <summary>
    /// A balloon that opens next to its placement target and shows its content. The border takes
    /// the colour of the device state; with TimeToClose (seconds) above 0 it closes by itself.
    /// </summary>
    public class InfoBalloon : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(InfoBalloon), new FrameworkPropertyMetadata(false, OnIsOpenChanged));

        /// <summary>
        /// Read only when the balloon opens; a change while it is open leaves the border colour as
        /// it is.
        /// </summary>
        public static readonly DependencyProperty DeviceStateProperty =
            DependencyProperty.Register("DeviceState", typeof(DeviceState), typeof(InfoBalloon), new FrameworkPropertyMetadata(DeviceState.Ok));

        private readonly Popup _Popup;
        private readonly Border _Border;
        private readonly Button _CloseButton;
        /// <summary>
        /// Non-null only while an auto-close countdown runs; UpdatePopup stops and drops it on
        /// every IsOpen change.
        /// </summary>
        private DispatcherTimer _CloseTimer;

        public InfoBalloon()
        {
            _CloseButton = new Button { Content = "X", HorizontalAlignment = HorizontalAlignment.Right };
            _CloseButton.Click += (s, e) => IsOpen = false;
            var panel = new DockPanel();
            DockPanel.SetDock(_CloseButton, Dock.Top);
            panel.Children.Add(_CloseButton);
            var presenter = new ContentPresenter();
            // Binds the presenter inside the popup to the balloon's own Content, so content set on
            // the balloon appears in the popup.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = this });
            panel.Children.Add(presenter);
            _Border = new Border { BorderThickness = new Thickness(2), Padding = new Thickness(6), Child = panel };
            _Border.SetResourceReference(Border.BackgroundProperty, InternalKeys.InfoBalloonBackgroundBrush);
            _Popup = new Popup { Child = _Border, AllowsTransparency = true };
            // Keeps IsOpen in step when the popup closes by itself, for example after a click
            // outside while StaysOpen is false.
            _Popup.Closed += (s, e) => IsOpen = false;
            // Defaults: open above the target, stay open on outside clicks and show the close
            // button.
            Placement = InfoBalloonPlacement.Top;
            StaysOpen = true;
            HasCloseButton = true;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public DeviceState DeviceState
        {
            get { return (DeviceState)GetValue(DeviceStateProperty); }
            set { SetValue(DeviceStateProperty, value); }
        }

        public UIElement PlacementTarget { get; set; }

        public InfoBalloonPlacement Placement { get; set; }

        /// <summary>Seconds until the balloon closes by itself; 0 keeps it open.</summary>
        public int TimeToClose { get; set; }

        public bool HasCloseButton { get; set; }

        /// <summary>False: a click outside the balloon closes it.</summary>
        public bool StaysOpen { get; set; }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InfoBalloon)d).UpdatePopup((bool)e.NewValue);
        }

        private void UpdatePopup(bool open)
        {
            // A running countdown is cancelled first, so reopening restarts it and an early close
            // leaves no timer to fire later.
            if (_CloseTimer != null)
            {
                _CloseTimer.Stop();
                _CloseTimer = null;
            }
            if (open)
            {
                _Popup.PlacementTarget = PlacementTarget;
                _Popup.Placement = ToPlacementMode(Placement);
                _Popup.StaysOpen = StaysOpen;
                _CloseButton.Visibility = HasCloseButton ? Visibility.Visible : Visibility.Collapsed;
                _Border.SetResourceReference(Border.BorderBrushProperty, ToBrushKey(DeviceState));
                // The popup is never added as a child of the balloon, so it is handed the
                // balloon's data context for bindings in the content.
                _Popup.DataContext = DataContext;
                // scaling set on the balloon (UIAdjustments.SetScaleWindow) applies to its popup
                _Border.LayoutTransform = LayoutTransform;
                // A TimeToClose of 0 or below starts no timer; with 5, the first tick after five
                // seconds sets IsOpen to false.
                if (TimeToClose > 0)
                {
                    _CloseTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(TimeToClose) };
                    _CloseTimer.Tick += (s, e) => IsOpen = false;
                    _CloseTimer.Start();
                }
            }
            _Popup.IsOpen = open;
        }

        private static PlacementMode ToPlacementMode(InfoBalloonPlacement placement)
        {
            switch (placement)
            {
                case InfoBalloonPlacement.Bottom:
                    return PlacementMode.Bottom;
                case InfoBalloonPlacement.Left:
                    return PlacementMode.Left;
                case InfoBalloonPlacement.Right:
                    return PlacementMode.Right;
                default:
                    return PlacementMode.Top;
            }
        }

        /// <summary>
        /// Alarm maps to the alarm brush, Warning and Macro to the warning brush, and every other
        /// state to the ok brush. It is applied as a resource reference, so the border follows a
        /// change of that resource.
        /// </summary>
        private static ResourceKey ToBrushKey(DeviceState state)
        {
            switch (state)
            {
                case DeviceState.Alarm:
                    return InternalKeys.InfoBalloonAlarmBrush;
                case DeviceState.Warning:
                case DeviceState.Macro:
                    return InternalKeys.InfoBalloonWarningBrush;
                default:
                    return InternalKeys.InfoBalloonOkBrush;
            }
        }
    }
}
