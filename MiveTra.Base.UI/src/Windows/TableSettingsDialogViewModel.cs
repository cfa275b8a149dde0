/*
 * Backs a column settings dialog. ColumnSettings holds the IColumnSetting entries, and two views
 * over it, both sorted by Sequence, split them into visible and hidden columns. Commands move,
 * show, hide, freeze and auto-size columns by editing the setting objects and then refreshing the
 * views, because filters and sorting are re-evaluated only on Refresh. Reorder numbers Sequence
 * from 1, visible columns first, so visible columns hold 1..n; the move commands depend on this
 * when they look for Sequence ± 1. Freezing forms a prefix of the visible columns, and CanFreeze
 * marks which columns may toggle it.
 */
using System;
using System.ComponentModel;
using MiveTra.Base;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Linq;
using System.Globalization;
using System.Windows;
using Telerik.Windows.Controls.GridView;

namespace MiveTra.Base.UI.Windows
{
    internal class TableSettingsDialogViewModel : DialogBaseViewModel
    {
        #region MoveUp

        private RelayCommand _MoveUpCommand;
        public RelayCommand MoveUpCommand
        {
            get
            {
                if (_MoveUpCommand == null)
                {
                    _MoveUpCommand = new RelayCommand(MoveUpExecute, MoveUpCanExecute);
                }
                return _MoveUpCommand;
            }
        }

        /// <summary>
        /// Swaps the column with the one whose Sequence is one lower; for example, Sequence 3
        /// trades places with 2. First throws if no such setting exists, so this relies on
        /// MoveUpCanExecute and contiguous numbering.
        /// </summary>
        public void MoveUpExecute(object parameter)
        {
            var columnSetting = parameter as IColumnSetting;
            if (columnSetting != null)
            {
                int first = this.ColumnSettings.IndexOf(columnSetting);
                int last = this.ColumnSettings.IndexOf(this.ColumnSettings.First(o => o.Sequence == columnSetting.Sequence - 1));
                ChangeFreeze(first, last);
                // The moved column is selected before the refresh so it stays current after
                // re-sorting.
                this.VisibleColumns.MoveCurrentTo(columnSetting);
                if (NonVisibleColumns.SourceCollection != null)
                {
                    NonVisibleColumns.Refresh();
                }
                VisibleColumns.Refresh();
            }
        }

        /// <summary>
        /// Exchanges Freeze, CanFreeze and Sequence between two entries, so the freeze flags stay
        /// with the position rather than the column. If frozen A at 2 and unfrozen B at 3 swap, B
        /// becomes 2 and frozen, A becomes 3 and unfrozen, and the frozen prefix keeps its length.
        /// </summary>
        private void ChangeFreeze(int first, int last)
        { 
            var freeze = ColumnSettings[first].Freeze;
            var canFreeze = ColumnSettings[first].CanFreeze;
            var sequence = ColumnSettings[first].Sequence;
            ColumnSettings[first].Freeze = ColumnSettings[last].Freeze;
            ColumnSettings[first].CanFreeze = ColumnSettings[last].CanFreeze;
            ColumnSettings[first].Sequence = ColumnSettings[last].Sequence;

            ColumnSettings[last].Freeze = freeze;
            ColumnSettings[last].CanFreeze = canFreeze;
            ColumnSettings[last].Sequence = sequence;
        }
        
        public bool MoveUpCanExecute(object parameter)
        {
            var columnSetting = parameter as IColumnSetting;
            // Sequence 1 is the top position, so it cannot move up.
            if (columnSetting != null && columnSetting.Sequence > 1)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region MoveDown

        private RelayCommand _MoveDownCommand;
        public RelayCommand MoveDownCommand
        {
            get
            {
                if (_MoveDownCommand == null)
                {
                    _MoveDownCommand = new RelayCommand(MoveDownExecute, MoveDownCanExecute);
                }
                return _MoveDownCommand;
            }
        }

        public void MoveDownExecute(object parameter)
        {
            
            var columnSetting = parameter as IColumnSetting;
            if (columnSetting != null)
            {
                int first = this.ColumnSettings.IndexOf(columnSetting);
                // This is the mirror of MoveUpExecute: the swap partner is the setting with
                // Sequence + 1.
                int last = this.ColumnSettings.IndexOf(this.ColumnSettings.First(o => o.Sequence == columnSetting.Sequence + 1));
                ChangeFreeze(first, last);
                this.VisibleColumns.MoveCurrentTo(columnSetting);
                if (NonVisibleColumns.SourceCollection != null)
                {
                    NonVisibleColumns.Refresh();
                }
                VisibleColumns.Refresh();
            }
        }

        public bool MoveDownCanExecute(object parameter)
        {
            var columnSetting = parameter as IColumnSetting;
            if (columnSetting != null)
            {
                // Visible columns hold Sequence 1 to the visible count, so the last visible column
                // cannot move down, and hidden columns, numbered after all visible ones, never
                // pass this check.
                if (columnSetting.Sequence<ColumnSettings.Where(o=>o.Visible).Count())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region AutoSize

        private RelayCommand _AutoSizeCommand;
        public RelayCommand AutoSizeCommand
        {
            get
            {
                if (_AutoSizeCommand == null)
                {
                    _AutoSizeCommand = new RelayCommand(AutoSizeExecute, AutoSizeCanExecute);
                }
                return _AutoSizeCommand;
            }
        }

        /// <summary>
        /// The parameter must be a ColumnSetting, or the cast throws. Width is set to Telerik's
        /// string form of GridViewLength.Auto.
        /// </summary>
        public void AutoSizeExecute(object parameter)
        {
            var columnSetting = (ColumnSetting)parameter;

            var converter = new GridViewLengthConverter();
            columnSetting.Width = converter.ConvertToString(Telerik.Windows.Controls.GridViewLength.Auto);
        }

        public bool AutoSizeCanExecute(object parameter)
        {
            
            return true;
        }

        #endregion

        #region Add

        private RelayCommand _AddCommand;
        public RelayCommand AddCommand
        {
            get
            {
                return _AddCommand ?? (_AddCommand = new RelayCommand(AddExecute, AddCanExecute));
            }
        }

        public void AddExecute(object parameter)
        {
            var columnSetting = parameter as IColumnSetting;
            if (columnSetting != null)
            {
                // Refreshing before Reorder matters because Reorder enumerates the views; without
                // it, the column would still be numbered as hidden. Its old Sequence is above
                // every visible one, so it lands last. For example, with visible 1–3 and hidden
                // 4–6, adding 5 gives visible 1, 2, 3, 5, which is renumbered 1–4.
                columnSetting.Visible = true;
                this.NonVisibleColumns.Refresh();
                this.VisibleColumns.Refresh();
                Reorder();
                // No setting has the preceding Sequence when the added column is the only visible
                // one (Sequence 1); then nothing is frozen before it.
                var setting = ColumnSettings.OrderBy(o => o.Sequence).SingleOrDefault(o => o.Sequence == columnSetting.Sequence - 1);
                // When the column just before it is frozen, the new column becomes the freeze
                // boundary and may be toggled.
                if (setting != null && setting.Freeze)
                {
                    columnSetting.CanFreeze = true;
                }
                this.VisibleColumns.MoveCurrentTo(columnSetting);
            }
        }

        public bool AddCanExecute(object parameter)
        {
            return parameter is IColumnSetting;
        }

        #endregion

        #region Remove

        private RelayCommand _RemoveCommand;
        public RelayCommand RemoveCommand
        {
            get
            {
                return _RemoveCommand ?? (_RemoveCommand = new RelayCommand(RemoveExecute, RemoveCanExecute));
            }
        }

        public void RemoveExecute(object parameter)
        {
            var columnSetting = parameter as IColumnSetting;
            if (columnSetting != null)
            {
                // The freeze count is taken before hiding; hidden columns had Freeze cleared when
                // removed, so the count covers visible columns. Selection moves to the next
                // visible column before this one is filtered out.
                var isFrozen = columnSetting.Freeze;
                var index = ColumnSettings.Count(o => o.Freeze);
                this.VisibleColumns.MoveCurrentToNext();
                columnSetting.Freeze = false;
                columnSetting.CanFreeze = false;
                columnSetting.Visible = false;
                this.VisibleColumns.Refresh();
                this.NonVisibleColumns.Refresh();
                Reorder();
                // Picks the column that should sit at the freeze boundary so the frozen prefix
                // keeps its length. For A, B frozen and C, D not: removing B picks C and freezes
                // it, giving A, C; removing D picks C unfrozen, leaving A, B frozen and C able to
                // freeze.
                var next = ColumnSettings.Where(s => s.Visible).OrderBy(s => s.Sequence).Skip(index - (isFrozen ? 1 : 0)).FirstOrDefault();
                // next is null when fewer visible columns remain than the skip count; the freeze
                // flags are then left as the reset set them.
                if (next != null)
                {
                    next.Freeze = isFrozen;
                    ChangeFreezeState(next);
                }
                this.NonVisibleColumns.MoveCurrentTo(columnSetting);
            }
        }

        public bool RemoveCanExecute(object parameter)
        {
            return parameter is IColumnSetting;
        }

        #endregion

        #region Freeze

        private RelayCommand _FreezeCommand;
        public RelayCommand FreezeCommand
        {
            get
            {
                return _FreezeCommand ?? (_FreezeCommand = new RelayCommand(FreezeExecute, FreezeCanExecute));
            }
        }

        public void FreezeExecute(object parameter)
        {
            var columnSetting = parameter as IColumnSetting;
            ChangeFreezeState(columnSetting);
        }

        /// <summary>
        /// Rebuilds the freeze prefix around the target by walking the visible columns in Sequence
        /// order. Earlier columns become frozen. The target keeps its own Freeze value, and if that
        /// value is true the next column gets only CanFreeze. For A, B, C, D with target C: frozen
        /// C gives A, B, C frozen and D toggleable; unfrozen C gives A, B frozen and C toggleable.
        /// A target that is not visible leaves every visible column frozen.
        /// </summary>
        private void ChangeFreezeState(IColumnSetting columnSetting)
        {
            if (columnSetting != null)
            {
                bool wasFreezed = false;
                // Read before the reset loop, because that loop clears the target's own flag when
                // it is visible.
                bool freeze = columnSetting.Freeze;
                foreach (var item in VisibleColumns)
                {
                    (item as IColumnSetting).Freeze = false;
                    (item as IColumnSetting).CanFreeze = false;
                }

                foreach (IColumnSetting item in VisibleColumns)
                {
                    if (columnSetting == item)
                    {
                        item.Freeze = freeze;
                        item.CanFreeze = true;
                        if (!freeze)
                        {
                            break;
                        }
                        else
                        {
                            wasFreezed = true;
                        }
                    }
                    else
                    {
                        if (wasFreezed)
                        {
                            item.CanFreeze = true;
                            break;
                        }
                        else
                        {
                            item.Freeze = true;
                            item.CanFreeze = true;
                        }
                    }
                }
            }
            
        }

        public bool FreezeCanExecute(object parameter)
        {
            
            return true;
        }

        #endregion

        #region Perform

        private RelayCommand _PerformCommand;
        public RelayCommand PerformCommand
        {
            get
            {
                if (_PerformCommand == null)
                {
                    _PerformCommand = new RelayCommand(PerformExecute, PerformCanExecute);
                }
                return _PerformCommand;
            }
        }

        public void PerformExecute(object parameter)
        {
            this.DialogResult = true;
        }

        public bool PerformCanExecute(object parameter)
        {
            return true;
        }

        #endregion

        private ObservableCollection<IColumnSetting> _ColumnSettings;
        public ObservableCollection<IColumnSetting> ColumnSettings
        {
            get
            {
                return _ColumnSettings ?? (_ColumnSettings = new ObservableCollection<IColumnSetting>());
            }
            set
            {
                // Initialize runs before the change notification, so bindings find the views
                // already built.
                _ColumnSettings = value;
                this.Initialize();
                this.RaisePropertyChanged(() => ColumnSettings);
            }
        }

        public ICollectionView NonVisibleColumns { get; private set; }
        public ICollectionView VisibleColumns { get; private set; }

        /// <summary>
        /// Both views share ColumnSettings as their source and differ only in the Visible filter.
        /// They are created only on the first call; later calls only round the widths.
        /// </summary>
        private void Initialize()
        {
            if (this.NonVisibleColumns == null)
            {
                this.NonVisibleColumns = new CollectionViewSource() { Source = this.ColumnSettings }.View;
                this.NonVisibleColumns.Filter = o =>
                {
                    var cs = o as IColumnSetting;
                    return (cs != null && !cs.Visible);
                };
                this.NonVisibleColumns.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));

                this.VisibleColumns = new CollectionViewSource() { Source = this.ColumnSettings }.View;
                this.VisibleColumns.Filter = o =>
                {
                    var cs = o as IColumnSetting;
                    return (cs != null && cs.Visible);
                };
                this.VisibleColumns.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));

                this.Reorder();

                this.VisibleColumns.MoveCurrentToFirst();
                this.NonVisibleColumns.MoveCurrentToFirst();
            }

            ColumnSettings.ToList().ForEach(o =>
                                                {
                                                    // Widths that TryToDouble parses are rounded and
                                                    // stored in invariant form, so "120.6" becomes
                                                    // "121". Math.Round rounds halves to even, so
                                                    // "120.5" becomes "120". Values for which it returns
                                                    // null are left unchanged.
                                                    var width = MiveTra.Base.Converters.TryToDouble(o.Width);
                                                    if(width.HasValue)
                                                        o.Width = Math.Round(width.Value).ToString(CultureInfo.InvariantCulture);
                                                });
            
        }

        private void Reorder()
        {
            // Numbers visible columns in view order, then hidden ones. For example, visible 2, 5,
            // 9 and hidden 1, 4 become 1, 2, 3 and 4, 5. Relative order is kept, so the sorted
            // views stay correct without another refresh.
            int sequence = 1;
            foreach (IColumnSetting item in this.VisibleColumns)
            {
                item.Sequence = sequence++;
            }
            foreach (IColumnSetting item in this.NonVisibleColumns)
            {
                item.Sequence = sequence++;
            }
        }

        public bool CanUserResize { get; set; }
        public bool CanUserFreeze { get; set; }
        public bool CanUserAutoSize { get; set; }
        public bool CanUserReorder { get; set; }
        public bool CanUserHideColumns { get; set; }

        /// <summary>
        /// Works on ColumnSettings in collection order, not by Sequence. The first pass unfreezes
        /// every column after the first unfrozen one, making the frozen columns a prefix. The
        /// second pass sets CanFreeze at the boundary: for F, F, N, N only the second and third
        /// columns end up toggleable, and for all-unfrozen columns only the first does.
        /// </summary>
        private void CheckFreeze()
        {
            bool foundFreeze = false;
            foreach (ColumnSetting setting in ColumnSettings)
            {
                setting.CanFreeze = false;
                if(!setting.Freeze && !foundFreeze)
                {
                    foundFreeze =true;
                    continue;
                }
                if (foundFreeze && setting.Freeze)
                {
                    setting.Freeze = false;
                }
            }
            for (int i = 0; i < ColumnSettings.Count; i++)
            {
                ColumnSettings[i].CanFreeze = false;
                if (i>0 && i < ColumnSettings.Count && ColumnSettings[i - 1].Freeze && !ColumnSettings[i].Freeze)
                {
                    ColumnSettings[i - 1].CanFreeze = true;
                    ColumnSettings[i].CanFreeze = true;
                }
                if (i  == ColumnSettings.Count-1 && ColumnSettings[i - 1].Freeze && ColumnSettings[i].Freeze)
                {
                    ColumnSettings[i].CanFreeze = true;
                }
                if (i == 0 && i < ColumnSettings.Count - 1 && !ColumnSettings[i+1].Freeze)
                {
                    ColumnSettings[i].CanFreeze = true;
                }
            }
        }
    }
}
