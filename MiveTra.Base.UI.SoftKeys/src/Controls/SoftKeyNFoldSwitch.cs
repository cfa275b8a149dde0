/*
 * A soft key that shows a dial of numeric choices in its template's popup. When the base control
 * raises ShowControl, ShowNFoldValue creates the dial if it is missing, selects the item equal to
 * NumericValue and puts the dial into the popup. Enter raises CurrentValueChangedEvent only for a
 * value different from the current one. Enter and Cancel both end in CloseNFoldValue, which
 * unhooks the dial, takes it and this key off the open-control list and empties the popup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using MiveTra.Base.UI.SoftKeys.Dialogs;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    /// <summary>
    /// A soft key that shows its value and opens the NFoldValue dial in a popup; the dial offers
    /// NFoldItems (at most 8) clockwise from the top.
    /// </summary>
    [TemplatePart(Name = "PART_SoftKeyBaseControl", Type = typeof(SoftKeyBaseControl))]
    [TemplatePart(Name = "PART_PopupNFold", Type = typeof(Popup))]
    public class SoftKeyNFoldSwitch : SoftKeyButtonBase
    {
        /// <summary>
        /// Set while the dial is showing.
        /// </summary>
        NFoldValue _NFoldValue;

        #region Construktors and stuff

        /// <summary>
        /// Registers NumericValue with default 0 and sets the default style key to this type, so
        /// the style for SoftKeyNFoldSwitch, with its PART_ template parts, is applied.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to override Metadata")]
        static SoftKeyNFoldSwitch()
        {
            NumericValueProperty = DependencyProperty.Register("NumericValue",
                typeof(int),
                typeof(SoftKeyNFoldSwitch),
                new UIPropertyMetadata(0));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SoftKeyNFoldSwitch), new FrameworkPropertyMetadata(typeof(SoftKeyNFoldSwitch)));
        }

        #endregion Construktors and stuff

        #region Public members

        public static readonly DependencyProperty NumericValueProperty;

        /// <summary>
        /// The current value, which decides the item that starts selected on the dial. Choosing on
        /// the dial does not set it; only CurrentValueChangedEvent carries the new value.
        /// </summary>
        [Category("MiveTra")]
        [Description("Contains the choosen numeric value.")]
        public int NumericValue
        {
            get
            {
                return (int)GetValue(NumericValueProperty);
            }
            set
            {
                SetValue(NumericValueProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Needed of internal using")]
        public ObservableCollection<NFoldItem> NFoldItems
        {
            get
            {
                // A null passed to the setter is replaced by a new empty collection on the next
                // read, so the getter never returns null.
                if (_NFoldItems == null)
                {
                    _NFoldItems = new ObservableCollection<NFoldItem>();
                }
                return _NFoldItems;
            }
            set { _NFoldItems = value; }
        }
        ObservableCollection<NFoldItem> _NFoldItems;

        #endregion Public members

        #region Private methods

        void ShowNFoldValue()
        {
            Popup pop = Template.FindName("PART_PopupNFold", this) as Popup;
            // Without the popup template part, no dial is shown.
            if (pop == null)
            {
                return;
            }
            // CloseNFoldValue clears this field, so every opening after a close builds a new dial
            // and hooks its handlers once.
            if (_NFoldValue == null)
            {
                _NFoldValue = new NFoldValue(this);
                _NFoldValue.EnterButtonClick += EnterButtonClick;
                _NFoldValue.CancelButtonClick += CancelButtonClick;
            }

            var buttonList = new List<int>();
            // Only the first eight items get buttons. If no item matches NumericValue,
            // SelectedIndex is not set here; with duplicate values the last match wins. Example:
            // values 10, 20 and 30 with NumericValue 20 give ButtonList 0, 1, 2 and SelectedIndex
            // 1.
            for (int i = 0; i < NFoldItems.Count && i < 8; i++)
            {
                buttonList.Add(i);
                if (NFoldItems[i].Value == NumericValue)
                {
                    _NFoldValue.SelectedIndex = i;
                }
            }
            _NFoldValue.ButtonList = buttonList;
            _NFoldValue.ValueDefinition = NFoldItems;
            pop.Child = _NFoldValue;
        }

        void CloseNFoldValue()
        {
            NFoldValue dial = _NFoldValue;
            if (dial == null)
            {
                return;
            }
            // Cleared and unhooked first: closing the popup makes the dial raise Cancel again.
            _NFoldValue = null;
            dial.EnterButtonClick -= EnterButtonClick;
            dial.CancelButtonClick -= CancelButtonClick;
            // The dial registers itself and this key as open soft key controls; as long as they
            // are listed, every other soft key ignores its clicks.
            SoftKeyGlobal.SoftKeyCurrentControlsOpen.Remove(dial);
            SoftKeyGlobal.SoftKeyCurrentControlsOpen.Remove(this);

            // Clears the popup flag on the base control and moves keyboard focus back to the key.
            SoftKeyBaseControl baseControl = Template.FindName("PART_SoftKeyBaseControl", this) as SoftKeyBaseControl;
            if (baseControl != null)
            {
                baseControl.IsPopupOpen = false;
                baseControl.Focus();
            }
            Popup pop = Template.FindName("PART_PopupNFold", this) as Popup;
            if (pop != null)
            {
                // Empties the popup, so the dial that was dropped is no longer shown in it.
                pop.Child = null;
            }
        }

        #endregion Private methods

        #region Event handling

        void EnterButtonClick(object sender, RoutedEventArgs e)
        {
            // The index is read before CloseNFoldValue clears the field. The range check keeps a
            // negative index, or one beyond NFoldItems, from being used.
            int index = _NFoldValue.SelectedIndex;
            // Like SoftKeyNFoldItemSwitch, picking the current value raises nothing.
            if (index >= 0 && index < NFoldItems.Count && NFoldItems[index].Value != NumericValue)
            {
                var value = new SoftKeyRoutedEventArgs();
                value.Value = NFoldItems[index].Value;
                value.RoutedEvent = CurrentValueChangedEvent;
                RaiseEvent(value);
            }
            CloseNFoldValue();
        }

        /// <summary>
        /// Cancel only closes the dial and raises no value event.
        /// </summary>
        void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            CloseNFoldValue();
        }

        void PopOpened(object sender, RoutedEventArgs e)
        {
            ShowNFoldValue();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SoftKeyBaseControl popupBase = Template.FindName("PART_SoftKeyBaseControl", this) as SoftKeyBaseControl;
            if (popupBase == null)
            {
                return;
            }
            // Showing the dial depends on the base control's ShowControl event; without this
            // template part, the key never opens the dial.
            popupBase.ShowControl += PopOpened;
        }

        #endregion Event handling
    }
}
