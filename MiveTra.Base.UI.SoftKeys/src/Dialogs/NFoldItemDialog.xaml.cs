using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiveTra.Base.UI.SoftKeys.Dialogs
{
    /// <summary>
    /// The popup list of an n-fold item switch. Picking an entry (tap, click or Enter) marks it
    /// IsSelected and raises NFoldItemClicked.
    /// </summary>
    internal partial class NFoldItemDialog
    {
        public static readonly RoutedEvent NFoldItemClickedEvent = EventManager.RegisterRoutedEvent("NFoldItemClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NFoldItemDialog));

        private ObservableCollection<NFoldItem> _NFoldItems;

        /// <param name="owner">the key whose popup shows this list</param>
        public NFoldItemDialog(UIElement owner)
        {
            InitializeComponent();
        }

        public event RoutedEventHandler NFoldItemClicked
        {
            add { AddHandler(NFoldItemClickedEvent, value); }
            remove { RemoveHandler(NFoldItemClickedEvent, value); }
        }

        /// <summary>
        /// The items shown; the list selects through each item's IsSelected.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public ObservableCollection<NFoldItem> NFoldItems
        {
            get { return _NFoldItems; }
            set
            {
                _NFoldItems = value;
                ItemsList.ItemsSource = value;
            }
        }

        private void ItemsListMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a release over an entry picks it, not one over the scroll bar.
            if (ItemsControl.ContainerFromElement(ItemsList, e.OriginalSource as DependencyObject) is ListBoxItem)
            {
                RaiseEvent(new RoutedEventArgs(NFoldItemClickedEvent));
            }
        }

        private void ItemsListKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && ItemsList.SelectedItem != null)
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(NFoldItemClickedEvent));
            }
        }
    }
}
