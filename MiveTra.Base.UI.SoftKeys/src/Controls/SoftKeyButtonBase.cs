/*
 * Abstract base for soft keys. It declares device state, key switch, size, offline and read-only
 * dependency properties, plus a bubbling routed event that subclasses raise when their value
 * changes. Its two left-button overrides block clicks, marking them handled, while the key is
 * read-only, offline or UserRights equals UserRight.User. The normal handler adds a global gate.
 * While SoftKeyGlobal.SoftKeyCurrentControlsOpen holds any element, only clicks whose source is
 * one of those elements reach the base class.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MiveTra.Base.UI.Controls;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    ///<summary>
    /// Base SoftKeyButton without AcceptedRights
    ///</summary>
    public abstract class SoftKeyButtonBase : ButtonBase
    {
        #region Construktors and stuff

        protected SoftKeyButtonBase()
        {
        }

        #endregion Construktors and stuff

        #region Public and Protected members

        #region Public fields

        /// <summary>
        /// Bubbling routed event with a plain RoutedEventHandler signature. Derived keys raise it
        /// with their own argument types, such as SoftKeyRoutedEventArgs carrying the chosen value.
        /// Listeners attach through ValueChangedEvent below.
        /// </summary>
        public static readonly RoutedEvent CurrentValueChangedEvent =
            EventManager.RegisterRoutedEvent("CurrentValueChanged",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(SoftKeyButtonBase));

        /// <summary>
        /// Defaults to DeviceState.Off. No change callback, so setting it only stores the value.
        /// </summary>
        public static readonly DependencyProperty DeviceStateProperty =
            DependencyProperty.Register("DeviceState",
                                        typeof(DeviceState),
                                        typeof(SoftKeyButtonBase),
                                        new UIPropertyMetadata(DeviceState.Off));

        /// <summary>
        /// Defaults to KeySwitchRequiredState.NotRequired.
        /// </summary>
        public static readonly DependencyProperty KeySwitchRequiredProperty =
            DependencyProperty.Register("KeySwitchRequired",
                                        typeof(KeySwitchRequiredState),
                                        typeof(SoftKeyButtonBase),
                                        new UIPropertyMetadata(KeySwitchRequiredState.NotRequired));

        /// <summary>
        /// Defaults to Extent.Small. SoftKeyNFoldItemSwitch copies its item icon into Image only
        /// when this is Extent.Big.
        /// </summary>
        public static readonly DependencyProperty ExtentProperty =
            DependencyProperty.Register("Extent",
                                        typeof(Extent),
                                        typeof(SoftKeyButtonBase),
                                        new UIPropertyMetadata(Extent.Small));

        /// <summary>
        /// Defaults to false. When true, both mouse overrides below swallow left clicks.
        /// </summary>
        public static readonly DependencyProperty IsOfflineProperty =
            DependencyProperty.Register("IsOffline",
                                        typeof(bool),
                                        typeof(SoftKeyButtonBase),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to false. When true, left clicks are swallowed just like when offline.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly",
                                        typeof(bool),
                                        typeof(SoftKeyButtonBase),
                                        new UIPropertyMetadata(false));

        #endregion Public fields

        #region Public properties

        #region DeviceState

        [Category("MiveTra")]
        [Description("Defines the DeviceState (Alarm, Warning, Ok, Off)")]
        public DeviceState DeviceState
        {
            get
            {
                return (DeviceState)GetValue(DeviceStateProperty);
            }
            set
            {
                SetValue(DeviceStateProperty, value);
            }
        }

        #endregion DeviceState

        #region KeySwitchRequired

        [Category("MiveTra")]
        [Description("defines whether to use a key switch is required or not")]
        public KeySwitchRequiredState KeySwitchRequired
        {
            get
            {
                return (KeySwitchRequiredState)GetValue(KeySwitchRequiredProperty);
            }
            set
            {
                SetValue(KeySwitchRequiredProperty, value);
            }
        }

        #endregion KeySwitchRequired

        #region Extent

        [Category("MiveTra")]
        [Description("defines the softkey is shown in normal or small mode")]
        public Extent Extent
        {
            get
            {
                return (Extent)GetValue(ExtentProperty);
            }
            set
            {
                SetValue(ExtentProperty, value);
            }
        }

        #endregion Extent

        #region IsOffline

        [Category("MiveTra")]
        [Description("defines whether contact the PLC or any simulation of a PLC is established or not")]
        public bool IsOffline
        {
            get
            {
                return (bool)GetValue(IsOfflineProperty);
            }
            set
            {
                SetValue(IsOfflineProperty, value);
            }
        }

        #endregion IsOffline

        #region IsReadOnly

        [Category("MiveTra")]
        [Description("defines the readonly state")]
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        #endregion IsReadOnly Property

        #endregion Public properties

        #region Event handling

        /// <summary>
        /// CLR wrapper over CurrentValueChangedEvent. Add and remove register the handler on this
        /// element, so it receives the event whether raised here or bubbling up from a child.
        /// </summary>
        public event RoutedEventHandler ValueChangedEvent
        {
            add { AddHandler(CurrentValueChangedEvent, value); }
            remove { RemoveHandler(CurrentValueChangedEvent, value); }
        }

        #endregion Event handling

        /// <summary>
        /// Runs on the tunneling pass. Marking the event handled here keeps the button from
        /// pressing for a blocked user. A null argument returns without calling the base class at
        /// all.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // All three blocking conditions are evaluated on each press, so toggling IsReadOnly or
            // IsOffline takes effect on the next click.
            if (IsReadOnly || IsOffline || UserRights == UserRight.User)
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Repeats the permission check, then applies the open-controls gate before letting the
        /// base class handle the press.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (IsReadOnly || IsOffline || UserRights == UserRight.User)
            {
                e.Handled = true;
                return;
            }

            // The comparison reduces to "no control is open, or the click source is one of the
            // open controls". Example: with one open element A in the list, a click sourced from A
            // passes to the base class, while a click on another key is marked handled and
            // ignored.
            if ((SoftKeyGlobal.SoftKeyCurrentControlsOpen.Count != 0 && !SoftKeyGlobal.SoftKeyCurrentControlsOpen.Contains((UIElement)e.Source)) == false)
            {
                base.OnMouseLeftButtonDown(e);
            }
            else
            {
                e.Handled = true;
            }
        }

        #endregion Public and Protected members
    }
}
