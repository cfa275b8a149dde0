/*
 * Keeps a Table grid scrolled to the item that is current or selected. At attach time it picks one
 * of two modes. If the table already has an ItemsSource, it follows CurrentChanged on that
 * source's default collection view and re-hooks to the new view after each DataContext change.
 * Otherwise it reacts to row and cell selection changes instead. Both modes run UpdateLayout
 * before ScrollIntoView, and the selection mode queues that work on the dispatcher. On detaching,
 * the handlers to remove are chosen by the ItemsSource present at that moment.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using MiveTra.Base.UI.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace MiveTra.Base.UI.Behavior {
    public class TableScrollIntoViewBehavior : BehaviorBase<Table> {
        private ICollectionView _CurrentView;
        protected override void OnAttached() {
            base.OnAttached();

            // The mode is fixed once here, so a table that gets its ItemsSource after attaching
            // stays in selection mode.
            if(AssociatedObject != null && AssociatedObject.ItemsSource != null) {    
                AssociatedObject.DataContextChanged += AssociatedObjectDataContextChanged;
                // The default view is shared by everything bound to the same collection, so moving
                // its current item anywhere scrolls this table.
                _CurrentView = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
                _CurrentView.CurrentChanged += ViewCurrentChanged;
            } else {
                AssociatedObject.SelectionChanged += AssociatedObjectSelectionChanged;
                AssociatedObject.SelectedCellsChanging += AssociatedObjectSelectedCellsChanging;
            }
        }

        private void AssociatedObjectDataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e) {
            // The old view is unhooked first so that a view replaced by the new DataContext stops
            // scrolling this table.
            if(_CurrentView != null)
                _CurrentView.CurrentChanged -= ViewCurrentChanged;
            // ItemsSource is read later through the dispatcher, which gives bindings that depend
            // on the new DataContext a chance to update first.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                if(AssociatedObject != null && AssociatedObject.ItemsSource != null) {
                    _CurrentView = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
                    _CurrentView.CurrentChanged += ViewCurrentChanged;
                }
                return;
            }));
            
        }

        private void ViewCurrentChanged(object sender, EventArgs e) {
            var view = sender as ICollectionView;
            if(view == null || view.CurrentItem == null) {
                return;
            }
            // The layout pass makes rows for newly added or moved items exist before
            // ScrollIntoView looks for them.
            AssociatedObject.UpdateLayout();
            AssociatedObject.ScrollIntoView(view.CurrentItem);
        }

        void AssociatedObjectSelectedCellsChanging(object sender,
            GridViewSelectedCellsChangingEventArgs e) {
            ScrollToItem(sender);
        }

        void AssociatedObjectSelectionChanged(object sender,
            SelectionChangeEventArgs e) {
            ScrollToItem(sender);
        }

        private void ScrollToItem(object sender) {
            // A sender that is not a Table, or a table with no selection, ends here without
            // queuing work.
            var grid = sender as Table;
            if(grid == null || grid.SelectedItem == null)
                return;

            var dispatcher = grid.Dispatcher;
            // The selection is checked again inside the queued action because it may have been
            // cleared before the action runs; the behavior passed as argument is not used by the
            // lambda.
            dispatcher.BeginInvoke(new Action<TableScrollIntoViewBehavior>(s => {
                if(grid.SelectedItem == null)
                    return;
                grid.UpdateLayout();
                if(grid.SelectedItem != null)
                    grid.ScrollIntoView(grid.SelectedItem);
                
                return;
            }), this);
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            if(_CurrentView != null)
                _CurrentView.CurrentChanged -= ViewCurrentChanged;
            // Which handlers get removed depends on ItemsSource now, which can differ from attach
            // time; removing a delegate that was never added does nothing in .NET, so covering
            // both sets is harmless.
            if(AssociatedObject != null && AssociatedObject.ItemsSource != null) {
                AssociatedObject.DataContextChanged -= AssociatedObjectDataContextChanged;
                var view = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
                view.CurrentChanged -= ViewCurrentChanged;
                AssociatedObject.SelectionChanged -= AssociatedObjectSelectionChanged;
                AssociatedObject.SelectedCellsChanging -= AssociatedObjectSelectedCellsChanging;
            } else if(AssociatedObject != null) {
                AssociatedObject.SelectionChanged -= AssociatedObjectSelectionChanged;
                AssociatedObject.SelectedCellsChanging -= AssociatedObjectSelectedCellsChanging;
            }
        }
    }
}
