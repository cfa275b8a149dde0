namespace MiveTra.Base.UI.SoftKeys.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using MiveTra.Base.UI.Properties;
    using System.ComponentModel;

    /// <summary>
    /// Base for all SoftKey controls. Do Not Change anything.
    /// Do not access the Visibilitiy of this controls,use only DependencyProperty "RightsVisibility"
    /// in SoftKeyButton instead. If you need a special control which is also hidden if hide = true, derive
    /// your control from this base class.
    /// </summary>
    [DesignTimeVisible(false)]
    internal class SoftKeyBaseControl : SoftKeyButtonBase
    {
        #region Fields

        /// <summary>
        /// Set by a preview mouse-down that gets past the rights checks and cleared on mouse leave.
        /// A mouse-up only toggles the popup when this is set, so pressing elsewhere and releasing
        /// here does nothing.
        /// </summary>
        private bool _IsMouseDown;

        #endregion Fields

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftKeyBaseControl"/> class.
        /// </summary>
        public SoftKeyBaseControl()
            : base()
        {
            DefaultStyleKey = typeof(SoftKeyBaseControl);
        }

        #endregion construction

        #region RoutedEvents

        /// <summary>
        /// Identifies the routed event that is raised when the control should be shown.
        /// </summary>
        public static readonly RoutedEvent ShowControlEvent = EventManager.RegisterRoutedEvent(
            "ShowControl", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SoftKeyBaseControl));

        /// <summary>
        /// A routed event that is raised when the control should be shown.
        /// </summary>
        public event RoutedEventHandler ShowControl
        {
            add
            {
                AddHandler(ShowControlEvent, value);
            }

            remove
            {
                RemoveHandler(ShowControlEvent, value);
            }
        }

        #endregion RoutedEvents

        #region dependency properties

        #region IsSoftKeyLamp

        /// <summary>
        /// Identifies the IsSoftKeyLamp dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSoftKeyLampProperty =
            DependencyProperty.Register("IsSoftKeyLamp", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines this softkey is used in a softkeylamp.
        /// </summary>
        [Category("MiveTra")]
        [Description("Defines this softkey is used in a softkeylamp.")]
        public bool IsSoftKeyLamp
        {
            get { return (bool)GetValue(IsSoftKeyLampProperty); }
            set { SetValue(IsSoftKeyLampProperty, value); }
        }

        #endregion IsSoftKeyLamp

        #region IsSoftKeyNFold

        /// <summary>
        /// Identifies the IsSoftKeyNFold dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSoftKeyNFoldProperty =
            DependencyProperty.Register("IsSoftKeyNFold", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines this softkey is used in a SoftKeyNFold.
        /// </summary>
        [Category("MiveTra")]
        [Description("Defines this softkey is used in a SoftKeyNFold.")]
        public bool IsSoftKeyNFold
        {
            get { return (bool)GetValue(IsSoftKeyNFoldProperty); }
            set { SetValue(IsSoftKeyNFoldProperty, value); }
        }

        #endregion IsSoftKeyNFold

        #region IsSoftKeyNFoldItem

        /// <summary>
        /// Identifies the IsSoftKeyNFoldItem dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSoftKeyNFoldItemProperty =
            DependencyProperty.Register("IsSoftKeyNFoldItem", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines this softkey is used in a SoftKeyNFoldItem.
        /// </summary>
        [Category("MiveTra")]
        [Description("Defines this softkey is used in a SoftKeyNFoldItem.")]
        public bool IsSoftKeyNFoldItem
        {
            get { return (bool)GetValue(IsSoftKeyNFoldItemProperty); }
            set { SetValue(IsSoftKeyNFoldItemProperty, value); }
        }

        #endregion IsSoftKeyNFoldItem

        #region IsSoftKeyNumeric

        /// <summary>
        /// Identifies the IsSoftKeyNumeric dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSoftKeyNumericProperty =
            DependencyProperty.Register("IsSoftKeyNumeric", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines this softkey is used in a IsSoftKeyNumeric.
        /// </summary>
        [Description("Defines this softkey is used in a IsSoftKeyNumeric.")]
        [Category("MiveTra")]
        public bool IsSoftKeyNumeric
        {
            get { return (bool)GetValue(IsSoftKeyNumericProperty); }
            set { SetValue(IsSoftKeyNumericProperty, value); }
        }

        #endregion IsSoftKeyNumeric

        #region IsToggleSwitch

        /// <summary>
        /// Identifies the IsToggleSwitch dependency property.
        /// </summary>
        public static readonly DependencyProperty IsToggleSwitchProperty =
            DependencyProperty.Register("IsToggleSwitch", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// tooltip for property editor
        /// </summary>
        [Category("MiveTra")]
        [Description("ToolTip for property editor")]
        public bool IsToggleSwitch
        {
            get { return (bool)GetValue(IsToggleSwitchProperty); }
            set { SetValue(IsToggleSwitchProperty, value); }
        }
        #endregion IsToggleSwitch

        #region IsToggleChecked
        /// <summary>
        /// Identifies the IsToggleChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsToggleCheckedProperty =
            DependencyProperty.Register("IsToggleChecked", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// tooltip for property editor
        /// </summary>
        [Category("MiveTra")]
        [Description("ToolTip for property editor")]
        public bool IsToggleChecked
        {
            get { return (bool)GetValue(IsToggleCheckedProperty); }
            set { SetValue(IsToggleCheckedProperty, value); }
        }
        #endregion IsToggleChecked

        #region IsPopupOpen

        /// <summary>
        /// Identifies the IsPopupOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty =
            DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether this instance [IsExtended popup Open].
        /// Using a DependencyProperty as the backing store for IsExtended.  This enables
        /// animation, styling, binding, etc...
        ///</summary>
        [Category("MiveTra")]
        [Description("Using a DependencyProperty as the backing store for IsPopupOpen.  This enables animation, styling, binding, etc...")]
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        #endregion IsPopupOpen

        #region NFoldItemSwitchImage

        /// <summary>
        /// Identifies the NFoldItemSwitchImage dependency property.
        /// </summary>
        public static readonly DependencyProperty NFoldItemSwitchImageProperty =
            DependencyProperty.Register("NFoldItemSwitchImage", typeof(Brush), typeof(SoftKeyBaseControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Special label for NFoldItemSwitch.
        /// </summary>
        [Category("MiveTra")]
        [Description("Special label for NFoldItemSwitch")]
        public Brush NFoldItemSwitchImage
        {
            get { return (Brush)GetValue(NFoldItemSwitchImageProperty); }
            set { SetValue(NFoldItemSwitchImageProperty, value); }
        }

        #endregion NFoldItemSwitchImage

        #region NFoldItemSwitchLabel

        /// <summary>
        /// Identifies the NFoldItemSwitchLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty NFoldItemSwitchLabelProperty =
            DependencyProperty.Register("NFoldItemSwitchLabel", typeof(string), typeof(SoftKeyBaseControl), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Special label for NFoldItemSwitch.
        /// </summary>
        [Category("MiveTra")]
        [Description("Special label for NFoldItemSwitch")]
        public string NFoldItemSwitchLabel
        {
            get { return (string)GetValue(NFoldItemSwitchLabelProperty); }
            set { SetValue(NFoldItemSwitchLabelProperty, value); }
        }
        #endregion NFoldItemSwitchLabel

        #region ShowNFoldItemSwitchLabel

        /// <summary>
        /// Identifies the ShowNFoldItemSwitchLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowNFoldItemSwitchLabelProperty =
            DependencyProperty.Register("ShowNFoldItemSwitchLabel", typeof(bool), typeof(SoftKeyBaseControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Flag to show the NFoldItemSwitchLabel und collapse the inner image.
        /// </summary>
        [Category("MiveTra")]
        [Description("Flag to show the NFoldItemSwitchLabel und collapse the inner image")]
        public bool ShowNFoldItemSwitchLabel
        {
            get { return (bool)GetValue(ShowNFoldItemSwitchLabelProperty); }
            set { SetValue(ShowNFoldItemSwitchLabelProperty, value); }
        }
        #endregion ShowNFoldItemSwitchLabel

        #endregion dependency properties

        #region protected methods

        #region OnMouseLeftButtonUp

        /// <summary>
        /// raises MouseButtonUp event
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e == null)
            {
                return;
            }

            // exit function if user has less than medium rights or the Button is disabled (e.g. because separation is on)
            // exit function if mouse was not pressed on this button or this mouse-event occured outside this button
            if (UserRights == UserRight.Low || IsOffline || !_IsMouseDown || IsReadOnly ||
                (SoftKeyGlobal.SoftKeyCurrentControlsOpen.Count != 0 && !SoftKeyGlobal.SoftKeyCurrentControlsOpen.Contains((UIElement)e.Source)))
            {
                return;
            }
            // A second click closes the popup. ShowControl is raised only when the popup opens.
            if (IsPopupOpen)
            {
                IsPopupOpen = false;
            }
            else
            {
                IsPopupOpen = true;
                RaiseEvent(new RoutedEventArgs(ShowControlEvent));
            }
        }
        #endregion

        #region OnTouchDown

        /// <summary>
        /// Called when TouchDown event is raised
        /// </summary>
        /// <param name="e">Tte <see cref="System.Windows.Input.TouchEventArgs"/> instance containing the event data.</param>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            base.OnTouchDown(e);
            // The first finger down is recorded as the primary touch, which WPF already promotes
            // to mouse input. It is only recorded when no other touches are being tracked.
            if (SoftKeyGlobal.FirstTouchDownIndex == -1 && SoftKeyGlobal.TouchDownList.Count == 0)
            {
                SoftKeyGlobal.FirstTouchDownIndex = e.TouchDevice.Id;
            }

            // Other fingers are not promoted to mouse input, so each new one is turned into a
            // synthetic left-button preview down on the parent SoftKeyButton. The list makes sure
            // each finger is counted only once.
            if (SoftKeyGlobal.FirstTouchDownIndex != e.TouchDevice.Id &&
                !SoftKeyGlobal.TouchDownList.Contains(e.TouchDevice.Id))
            {
                SoftKeyGlobal.TouchDownList.Add(e.TouchDevice.Id);

                var button = UIExtensions.TryFindParent<SoftKeyButton>(this);

                if (button != null)
                {
                    var touchDownArgs = new System.Windows.Input.MouseButtonEventArgs(
                           Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left)
                    {
                        RoutedEvent = System.Windows.UIElement.PreviewMouseLeftButtonDownEvent,
                        Source = button
                    };
                    IsPressed = true;
                    button.RaiseEvent(touchDownArgs);
                }
            }
        }
        #endregion

        #region OnTouchUp
        /// <summary>
        /// Called when OnTouchUp event is raised.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.TouchEventArgs"/> instance containing the event data.</param>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            base.OnTouchUp(e);
            // Releasing the primary finger only clears its index. Its mouse-up comes from touch
            // promotion, so raising another one here would send a second click.
            if (e.TouchDevice.Id == SoftKeyGlobal.FirstTouchDownIndex)
            {
                SoftKeyGlobal.FirstTouchDownIndex = -1;
            }
            else
            {
                if (SoftKeyGlobal.TouchDownList.Contains(e.TouchDevice.Id))
                {
                    var button = UIExtensions.TryFindParent<SoftKeyButton>(this);

                    if (button != null)
                    {
                        var touchUpArgs = new System.Windows.Input.MouseButtonEventArgs(
                           Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left)
                        {
                            RoutedEvent = System.Windows.UIElement.PreviewMouseLeftButtonUpEvent,
                            Source = button
                        };
                        IsPressed = false;
                        button.RaiseEvent(touchUpArgs);
                    }
                    // The id is removed even when no parent button was found, so the list cannot
                    // keep stale touch ids.
                    SoftKeyGlobal.TouchDownList.Remove(e.TouchDevice.Id);
                }
            }
        }
        #endregion OnTouchUp

        #region On Mouse down
        /// <summary>
        /// On Preview Mouse Button Down
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // exit function if user has less than medium rights or the Button is disabled (e.g. because separation is on)
            if (IsReadOnly || IsOffline || UserRights == UserRight.Low)
            {
                // With a null argument the checks fall through and the base call runs anyway.
                // Otherwise the press is marked handled and _IsMouseDown stays false, so the later
                // mouse-up is ignored too.
                if (e != null)
                {
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewMouseLeftButtonDown(e);
            _IsMouseDown = true;
        }

        /// <summary>
        /// On Mouse Button Down
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // exit function if user has less than medium rights or the Button is disabled (e.g. because separation is on)
            if (IsReadOnly || IsOffline || UserRights == UserRight.Low)
            {
                return;
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// On Mouse Leave
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // if mouse is not leaving because of un-pressing the key
            base.OnMouseLeave(e);
            // Leaving the key cancels the pending press, so releasing outside the key never opens
            // the popup.
            _IsMouseDown = false;
        }
        #endregion

        #region on key events

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            // Like the mouse path, keys are ignored while other soft key controls are open, unless
            // they come from one of those controls.
            if (e == null || (SoftKeyGlobal.SoftKeyCurrentControlsOpen.Count != 0 && !SoftKeyGlobal.SoftKeyCurrentControlsOpen.Contains((UIElement)e.Source)))
            {
                return;
            }

            base.OnKeyUp(e);
            var key = e.Key;
            switch (key)
            {
                // Space always opens the popup and raises ShowControl, even when it is already
                // open. Unlike a click it does not toggle.
                case System.Windows.Input.Key.Space:
                    {
                        // pop up menu
                        IsPopupOpen = true;
                        RaiseEvent(new RoutedEventArgs(ShowControlEvent));
                    }

                    break;
                case System.Windows.Input.Key.Escape:
                    {
                        IsPopupOpen = false;
                    }

                    break;
            }
        }
        #endregion on key events

        #endregion protected methods
    }
}
