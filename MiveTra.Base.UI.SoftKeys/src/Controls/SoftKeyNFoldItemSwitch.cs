/*
 * Lets the user pick one of several NFoldItems by integer value through a popup list.
 * OnApplyTemplate hooks the template's SoftKeyBaseControl ShowControl event. When it fires,
 * ShowNFoldItemDialog builds or reuses an NFoldItemDialog, hands it the item collection, puts it
 * into the popup part and focuses its list. A click in the dialog copies the items back, closes
 * the popup and raises CurrentValueChangedEvent for a newly chosen value, then refreshes the
 * display. UpdateControl runs on template application, after each click and on every NumericValue
 * change. It marks the item matching NumericValue and shows that item's icon brush or, if it has
 * none, its text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MiveTra.Base.UI.SoftKeys.Dialogs;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    [TemplatePart(Name = "PART_SoftKeyBaseControl", Type = typeof(SoftKeyBaseControl))]
    [TemplatePart(Name = "PART_PopupNFoldItem", Type = typeof(Popup))]
    public class SoftKeyNFoldItemSwitch : SoftKeyButtonBase
    {
        /// <summary>
        /// Non-null only while the popup is open. ShowNFoldItemDialog creates it, and
        /// CloseItemSwitch unhooks and drops it, so each opening after a close gets a fresh dialog.
        /// </summary>
        NFoldItemDialog _NFoldItemDialog;

        #region Construktors and stuff

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed to override Metadata")]
        static SoftKeyNFoldItemSwitch()
        {
            // Shares the property identity of SoftKeyNFoldSwitch.NumericValueProperty but gives
            // this owner an int.MinValue default and its own change callback. Until NumericValue
            // is set, no item matches unless one has Value int.MinValue.
            NumericValueProperty = SoftKeyNFoldSwitch.NumericValueProperty.AddOwner(typeof(SoftKeyNFoldItemSwitch), new UIPropertyMetadata(int.MinValue, NumericValueChanged));
            // Text shown in place of an icon. Defaults to null and is filled by UpdateControl from
            // the selected item's Text.
            NFoldItemSwitchLabelProperty = DependencyProperty.Register("NFoldItemSwitchLabel",
                typeof(string),
                typeof(SoftKeyNFoldItemSwitch),
                new UIPropertyMetadata(null));
            // Defaults to false. UpdateControl sets it true only when the selected item has no
            // icon brush.
            ShowNFoldItemSwitchLabelProperty = DependencyProperty.Register("ShowNFoldItemSwitchLabel",
                typeof(bool),
                typeof(SoftKeyNFoldItemSwitch),
                new UIPropertyMetadata(false));
            // Defaults to null. UpdateControl sets it from the selected item's icon brush and
            // clears it when the item has none.
            NFoldItemSwitchImageProperty = DependencyProperty.Register("NFoldItemSwitchImage",
                typeof(Brush),
                typeof(SoftKeyNFoldItemSwitch),
                new UIPropertyMetadata(null));

            // Points WPF at the theme style keyed to this type instead of the base class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SoftKeyNFoldItemSwitch), new FrameworkPropertyMetadata(typeof(SoftKeyNFoldItemSwitch)));
        }

        #endregion Construktors and stuff

        #region Public members

        #region Public fields

        public static readonly DependencyProperty NumericValueProperty;
        #endregion Public fields

        #region Public propertys

        #region Numeric Value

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

        #endregion

        #region NFoldItems
        /// <summary>
        /// Created empty on first read, so the getter never returns null. Setting null just makes
        /// the next read create a new empty collection. Replacing the collection does not call
        /// UpdateControl, so the display changes only on the next NumericValue change, template
        /// application or click.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Needed of internal using")]
        public ObservableCollection<NFoldItem> NFoldItems
        {
            get
            {
                if (_NFoldItems == null)
                {
                    _NFoldItems = new ObservableCollection<NFoldItem>();
                }
                return _NFoldItems;
            }
            set { _NFoldItems = value; }
        }
        ObservableCollection<NFoldItem> _NFoldItems;
        #endregion

        #region NFoldItem's Properties

        public static readonly DependencyProperty NFoldItemSwitchLabelProperty;
        public static readonly DependencyProperty ShowNFoldItemSwitchLabelProperty;
        public static readonly DependencyProperty NFoldItemSwitchImageProperty;

        [Category("MiveTra")]
        [Description("Special label if no icon is defined.")]
        public string NFoldItemSwitchLabel
        {
            get
            {
                return (string)GetValue(NFoldItemSwitchLabelProperty);
            }
            set
            {
                SetValue(NFoldItemSwitchLabelProperty, value);
            }
        }

        [Category("MiveTra")]
        [Description("Show label if no icon is defined.")]
        public bool ShowNFoldItemSwitchLabel
        {
            get
            {
                return (bool)GetValue(ShowNFoldItemSwitchLabelProperty);
            }
            set
            {
                SetValue(ShowNFoldItemSwitchLabelProperty, value);
            }
        }

        [Category("MiveTra")]
        [Description("The big Icon if one is defined.")]
        public Brush NFoldItemSwitchImage
        {
            get
            {
                return (Brush)GetValue(NFoldItemSwitchImageProperty);
            }
            set
            {
                SetValue(NFoldItemSwitchImageProperty, value);
            }
        }

        #endregion
        #endregion Public propertys

        #endregion Public members

        #region Private methods

        /// <summary>
        /// Does nothing if the template lacks PART_PopupNFoldItem. The dialog and its click
        /// subscription are created once per opening, so repeated ShowControl events while open
        /// reuse it without attaching the handler twice. The current NFoldItems collection is
        /// handed over each time.
        /// </summary>
        void ShowNFoldItemDialog()
        {
            Popup pop = (Template.FindName("PART_PopupNFoldItem", this) as Popup);
            if (pop == null)
            {
                return;
            }
            if (_NFoldItemDialog == null)
            {
                _NFoldItemDialog = new NFoldItemDialog(this);
                _NFoldItemDialog.NFoldItemClicked += NFoldItemClicked;
            }
            _NFoldItemDialog.NFoldItems = NFoldItems;
            pop.Child = _NFoldItemDialog;

            // Moves keyboard focus into the list so the user can choose with the keyboard as soon
            // as the popup shows.
            _NFoldItemDialog.ItemsList.Focus();
        }

        /// <summary>
        /// Returns before any cleanup if PART_SoftKeyBaseControl is missing; otherwise it closes
        /// the popup, returns focus to the base control, unhooks and releases the dialog, and
        /// finally empties the popup part if present.
        /// </summary>
        void CloseItemSwitch()
        {
            SoftKeyBaseControl pop = (Template.FindName("PART_SoftKeyBaseControl", this) as SoftKeyBaseControl);
            if (pop == null)
            {
                return;
            }
            pop.IsPopupOpen = false;
            pop.Focus();
            _NFoldItemDialog.NFoldItemClicked -= NFoldItemClicked;
            _NFoldItemDialog = null;

            Popup pop2 = (Template.FindName("PART_PopupNFoldItem", this) as Popup);
            if (pop2 == null)
            {
                return;
            }
            pop2.Child = null;
        }

        /// <summary>
        /// Clears every item's IsSelected, then selects each item whose Value equals NumericValue.
        /// If several items share the value, all are selected and the last one's visuals remain. If
        /// none match, the label and image keep their previous values. Example: values 1, 2, 3 and
        /// NumericValue 2 leave only item 2 selected, showing its brush, or its text if the brush
        /// is null.
        /// </summary>
        void UpdateControl()
        {
            foreach (NFoldItem item in NFoldItems)
            {
                item.IsSelected = false;
                if (item.Value == NumericValue)
                {
                    item.IsSelected = true;
                    if (item.IconValue.IconBrush != null)
                    {
                        NFoldItemSwitchLabel = string.Empty;
                        ShowNFoldItemSwitchLabel = false;
                        NFoldItemSwitchImage = item.IconValue.IconBrush;
                        if (Extent == Extent.Big)
                        {
                            // Image is set only for Extent.Big. For other extents, and for items
                            // without an icon, it keeps whatever value it had.
                            Image = item.IconValue.IconBrush;
                        }
                    }
                    else
                    {
                        NFoldItemSwitchImage = null;
                        NFoldItemSwitchLabel = item.Text;
                        ShowNFoldItemSwitchLabel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Property change callback. It ignores owners other than this type and re-runs
        /// UpdateControl on the switch instance.
        /// </summary>
        static private void NumericValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SoftKeyNFoldItemSwitch swi = obj as SoftKeyNFoldItemSwitch;
            if (swi != null)
            {
                swi.UpdateControl();
            }
        }

        /// <summary>
        /// Handler for the dialog's item click.
        /// </summary>
        void NFoldItemClicked(object sender, RoutedEventArgs e)
        {
            // Read from the dialog before CloseItemSwitch sets _NFoldItemDialog to null.
            NFoldItems = _NFoldItemDialog.NFoldItems;

            CloseItemSwitch();

            foreach (var item in NFoldItems)
            {

                // Raises the event once for each selected item whose Value differs from the
                // current NumericValue, so choosing the already active value raises nothing.
                // NumericValue itself is not changed here. The following UpdateControl re-marks
                // items from the current NumericValue, so the new choice stays selected only if a
                // handler has set NumericValue.
                if (item.IsSelected && item.Value != NumericValue)
                {
                    var value = new SoftKeyRoutedEventArgs();
                    value.Value = item.Value;
                    value.RoutedEvent = CurrentValueChangedEvent;
                    RaiseEvent(value);
                }
            }
            UpdateControl();

        }

        #endregion Private methods

        #region Public and Protected members

        #region Protected methods

        /// <summary>
        /// The base class runs first. Escape closes the popup only while a dialog is open; every
        /// other key is ignored here.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Escape: //user closed the dialog via Key Escape
                    if (_NFoldItemDialog != null) { CloseItemSwitch(); }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// UpdateControl runs first so the key shows the item for the current value as soon as the
        /// template exists. A template without PART_SoftKeyBaseControl never opens the dialog.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateControl();
            SoftKeyBaseControl popupBase = (Template.FindName("PART_SoftKeyBaseControl", this) as SoftKeyBaseControl);
            if (popupBase == null)
            {
                return;
            }
            // Attaches to the part found in the template applied this time.
            popupBase.ShowControl += PopOpened;
        }

        #endregion Protected methods

        #endregion Public and Protected members

        #region Event handling

        /// <summary>
        /// Forwards the base control's ShowControl signal into building and showing the item
        /// dialog.
        /// </summary>
        void PopOpened(object sender, EventArgs e)
        {
            ShowNFoldItemDialog();
        }

        #endregion Event handling
    }
}
