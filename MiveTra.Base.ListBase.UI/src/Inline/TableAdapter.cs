/*
 * Connects a server-backed list client to a Telerik-based Table grid. It builds columns and row
 * data from the list's parameter configuration, mirrors the server's change notifications into the
 * grid's row collection, and turns grid events and commands into server calls. Incoming data flows
 * from IListClient.ListChanged through ListChangedInternal into the OnServer methods; user actions
 * flow out through the OnUser methods. With UseInlineEdit, edits are held on RowData objects as
 * inline-edit states backed by server locks and are sent or rolled back together by
 * InlineEditAcceptChanges or InlineEditAbortChanges. Headers and enum texts are localized on a
 * worker queue and applied back through the creating thread's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using MiveTra.Base.Interfaces;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.Logging;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Controls;
using MiveTra.Base.UI.Language;
using MiveTra.Base.UI.Properties;
using MiveTra.Base.UI.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ListChangedEventArgs = MiveTra.Base.ListBase.Client.ListChangedEventArgs;
using MessageBox = MiveTra.Base.UI.Windows.MessageBox;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using GridViewCheckBoxColumn = MiveTra.Base.UI.Controls.GridViewCheckBoxColumn;
using GridViewComboBoxColumn = MiveTra.Base.UI.Controls.GridViewComboBoxColumn;
using GridViewDataColumn = MiveTra.Base.UI.Controls.GridViewDataColumn;

namespace MiveTra.Base.ListBase.UI.Inline
{
    #region TableAdapter

    /// <summary>
    /// Implements IWeakEventListener so the language manager can report culture changes without
    /// holding a strong reference that would keep the adapter alive.
    /// </summary>
    public class TableAdapter : IWeakEventListener
    {
        #region Type-Declarations

        /// <summary>
        /// Holds the state of one attachment: the table, held weakly, plus the header and enum view
        /// models created for its columns. ApplyLocalization updates those view models in place.
        /// AttachToTable creates a new entry each time a detached adapter is attached.
        /// </summary>
        protected class AdapterTableEntry
        {
            /// <summary>
            /// Weak so the adapter does not keep a discarded table alive; readers cast Target and
            /// check the result for null before using it.
            /// </summary>
            public WeakReference WeakTable;
            public TableAdapter Adapter;

            /// <summary>
            /// Gets the header translation vms.
            /// </summary>
            public List<HeaderTranslationVm> HeaderTranslations { get { return _HeaderTranslations; } }
            /// <summary>
            /// Gets the enum translation containers.
            /// </summary>
            public List<EnumValueVmContainer> EnumTranslations { get { return _EnumTranslations; } }

            /// <summary>
            /// Can be used to implementating proper behavior.
            /// </summary>
            public object Tag { get; set; }

            /// <summary>
            /// Filled by CreateHeaderTranslation with one view model per created column, each one
            /// bound to that column's header.
            /// </summary>
            private readonly List<HeaderTranslationVm> _HeaderTranslations = new List<HeaderTranslationVm>();
            /// <summary>
            /// Filled by CreateTableColumn with one container per enum column;
            /// ApplyEnumTranslations matches these containers by parameter name.
            /// </summary>
            private readonly List<EnumValueVmContainer> _EnumTranslations = new List<EnumValueVmContainer>();
        }

        /// <summary>
        /// Runs client calls off the calling thread and hands any exception to a handler instead of
        /// leaving it in the task. Calls are either queued in order on a CallOrderedContext or
        /// started as independent tasks.
        /// </summary>
        public static class CallAsyncHelper
        {
            /// <summary>
            /// Appends the call to the context's chain and returns at once; the call starts only
            /// after every earlier call on the same context has finished. Once the context is
            /// disposed, the call is dropped without running and without an error.
            /// </summary>
            public static void CallClientOrdered<T>(
                CallOrderedContext context,
                T arg,
                Action<T> action,
                Action<T, Exception> exceptionAction) where T : class
            {
                if (context == null) throw new ArgumentNullException("context");
                if (action == null) throw new ArgumentNullException("action");
                if (exceptionAction == null) throw new ArgumentNullException("exceptionAction");

                context.AddTask(() => CallInternal(arg, action, exceptionAction));
            }

            /// <summary>
            /// Exceptions from action go to exceptionAction on the same worker thread. An exception
            /// thrown by exceptionAction itself is not caught here, so it faults the surrounding
            /// task.
            /// </summary>
            private static void CallInternal<T>(T arg, Action<T> action, Action<T, Exception> exceptionAction) where T : class
            {
                try
                {
                    action.Invoke(arg);
                }
                catch (Exception e)
                {
                    exceptionAction.Invoke(arg, e);
                }
            }

            /// <summary>
            /// Starts an independent task with no ordering against other calls. The task is not
            /// returned, so callers cannot wait on it or observe its completion.
            /// </summary>
            public static void CallClientAsync<T>(
                T arg,
                Action<T> action,
                Action<T, Exception> exceptionAction) where T : class
            {
                if (action == null) throw new ArgumentNullException("action");
                if (exceptionAction == null) throw new ArgumentNullException("exceptionAction");

                Task.Factory.StartNew(() => CallInternal(arg, action, exceptionAction));
            }
        }

        /// <summary>
        /// Serialises actions by chaining each one as a continuation of the previous task. _Sync
        /// guards the chain tail, _Count tracks queued actions, _BreakAll lets Clear skip what is
        /// queued, and Dispose sets the tail to null so later AddTask calls do nothing.
        /// </summary>
        public class CallOrderedContext : IDisposable
        {
            public CallOrderedContext()
            {
                // Seeds the chain with an empty task, so the first AddTask already has a task to
                // continue from.
                _CurrentTask = Task.Factory.StartNew(() => { });
            }

            /// <summary>
            /// maxElements is the queued count above which QueueOverflowed fires. The parameterless
            /// constructor keeps Int32.MaxValue, which an int count can never exceed, so with it
            /// the event cannot fire.
            /// </summary>
            public CallOrderedContext(int maxElements)
                : this()
            {
                _MaxElements = maxElements;
            }

            internal void AddTask(Action action)
            {
                int count;
                var lockTaken = false;
                try
                {
                    Monitor.Enter(_Sync, ref lockTaken);
                    // The tail is null only after Dispose; the action is then discarded.
                    if (_CurrentTask == null)
                    {
                        return;
                    }

                    // ContinueWith without options runs after the previous task ends in any state,
                    // so one faulted action does not stop the actions queued behind it. The
                    // previous task is disposed inside the continuation because it has already
                    // completed by then.
                    _CurrentTask = _CurrentTask.ContinueWith(
                        t =>
                            {
                                // Free resources
                                t.Dispose();
                                // execute action, in case it was not interrupted
                                try
                                {
                                    // Set only while Clear drains the chain. Actions reached
                                    // during that time are skipped but are still counted down in
                                    // the finally.
                                    if (!_BreakAll)
                                    {
                                        action();
                                    }
                                }
                                finally
                                {
                                    // Decrement count after, so in case an exception occurs, the count is corrrect
                                    Interlocked.Decrement(ref _Count);
                                }
                            });

                    // Taking the incremented value minus one gives roughly the number of actions
                    // still ahead of this one. Example: with two actions pending, adding a third
                    // makes _Count 3 and count 2.
                    count = Interlocked.Increment(ref _Count) - 1;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_Sync);
                    }
                }

                // The event is raised after _Sync has been released, so handlers do not run while
                // the lock is held.
                if (count > _MaxElements)
                {
                    OnQueueOverflowed();
                }
            }

            /// <summary>
            /// Read and written without the lock, while AddTask and the continuations change the
            /// same field through Interlocked.
            /// </summary>
            public int Count { get { return _Count; } set { _Count = value; } }

            private int _Count;

            #region Clear

            /// <summary>
            /// Skips every queued action: it raises _BreakAll, waits for the whole chain to drain
            /// and then lowers the flag. Holding _Sync for the whole time blocks AddTask, so no new
            /// action can be queued during the drain and escape the skip. An action that is already
            /// running when Clear starts still completes.
            /// </summary>
            public void Clear()
            {
                var lockTaken = false;
                try
                {
                    Monitor.Enter(_Sync, ref lockTaken);

                    try
                    {
                        _BreakAll = true;
                        // If the last continuation faulted, Wait throws an AggregateException; the
                        // inner finally still resets _BreakAll.
                        _CurrentTask.Wait();
                    }
                    finally
                    {
                        _BreakAll = false;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_Sync);
                    }
                }
            }
            #endregion

            #region QueueOverflowed

            public event EventHandler QueueOverflowed;

            private void OnQueueOverflowed()
            {
                var handler = QueueOverflowed;
                if (handler != null) handler(this, EventArgs.Empty);
            }

            #endregion

            #region Disposing

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Swaps the tail for null under the lock and then waits outside it. Actions already
            /// queued still run to completion rather than being skipped, and AddTask calls arriving
            /// in the meantime are dropped instead of blocked. If the final task faulted, Wait
            /// throws and prevTask is not disposed.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!disposing)
                {
                    return;
                }

                Task prevTask;
                var lockTaken = false;
                try
                {
                    Monitor.Enter(_Sync, ref lockTaken);
                    // Make no action execute anymore
                    prevTask = _CurrentTask;
                    _CurrentTask = null;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_Sync);
                    }
                }

                if (prevTask != null)
                {
                    prevTask.Wait();
                    prevTask.Dispose();
                }
            }
            #endregion

            private readonly object _Sync = new object();
            private readonly int _MaxElements = Int32.MaxValue;

            private bool _BreakAll;
            /// <summary>
            /// Tail of the continuation chain; null after Dispose.
            /// </summary>
            private Task _CurrentTask;
        }

        /// <summary>
        /// Binding source for one column header. Key identifies the header among LocalizedHeader
        /// results, and Text starts as the parameter name until a translation is applied.
        /// </summary>
        protected class HeaderTranslationVm : NotifyPropertyChangedBase
        {
            #region Constructors

            public HeaderTranslationVm(ParameterViewConfig config)
            {
                _Key = config.ParameterConfig.HeaderTranslationKey;
                _Text = config.ParameterConfig.Name;
            }

            #endregion

            #region Key

            public string Key
            {
                get { return _Key; }
            }
            #endregion
            #region Text

            public string Text
            {
                get { return _Text; }
                // Raising PropertyChanged pushes a new translation into the column header that is
                // already built, through the binding made in CreateHeaderTranslation.
                internal set
                {
                    _Text = value;
                    RaisePropertyChanged(() => Text);
                }
            }
            #endregion

            private readonly string _Key;
            private string _Text;

        }

        /// <summary>
        /// Holds one EnumValueVm per selection value of an enum parameter. The items serve as the
        /// combo box source, and through the converter they map cell values to those same items.
        /// ApplyTexts changes their texts in place, so the column needs no rebuild when a
        /// translation arrives.
        /// </summary>
        public class EnumValueVmContainer
        {
            #region Constructors

            public EnumValueVmContainer(ParameterEnumConfig enumConfig)
            {
                _Config = enumConfig;

                ParameterName = enumConfig.Name;
                // Items keep the order of SelectionValues; Cast<object> boxes the values, so any
                // enum or value type fits.
                _Items =
                    new ObservableCollection<EnumValueVm>(
                        enumConfig.SelectionValues.Cast<object>().Select(p => new EnumValueVm(p)));
            }

            #endregion

            #region Methods

            /// <summary>
            /// Items without a localized entry keep their current text, so a partial translation
            /// leaves the rest showing ToString or an earlier translation.
            /// </summary>
            public void ApplyTexts(LocalizedEnumInfo localizedEnumInfo)
            {
                foreach (var item in _Items)
                {
                    var foundLocaliztedEntry = _Config.GetLocalizedEntryFormValue(localizedEnumInfo, item.Value);
                    if (foundLocaliztedEntry != null)
                    {
                        item.Text = foundLocaliztedEntry.LocalizedText;
                    }
                }
            }

            /// <summary>
            /// Overridable to supply a different converter. The base converter reads this
            /// container's Items at conversion time, so text changes are seen without rebuilding
            /// the binding.
            /// </summary>
            public virtual IValueConverter CreateConverter()
            {
                return new EnumValueVmConverter(this);
            }

            #endregion

            #region Properties

            public String ParameterName { get; private set; }
            public ObservableCollection<EnumValueVm> Items { get { return _Items; } }

            #endregion

            private readonly ParameterEnumConfig _Config;
            private readonly ObservableCollection<EnumValueVm> _Items;


            #region EnumValueTranslation

            /// <summary>
            /// Pairs a raw selection value with its display text; Value is fixed, and Text changes
            /// when a translation arrives.
            /// </summary>
            public class EnumValueVm : NotifyPropertyChangedBase
            {
                #region Constructors

                public EnumValueVm(object value)
                {
                    _Value = value;

                    // A null value shows as the literal text (null) until a translation replaces
                    // it.
                    Text = value == null ? "(null)" : value.ToString();
                }
                #endregion

                #region Value

                public object Value
                {
                    get { return _Value; }
                }
                #endregion
                #region Text

                public string Text
                {
                    get { return _Text; }
                    internal set
                    {
                        _Text = value;
                        RaisePropertyChanged(() => Text);
                    }
                }
                #endregion

                private readonly object _Value;
                private string _Text;

            }
            #endregion

            #region EnumValueVmConverter

            /// <summary>
            /// Converts between a cell's raw value and the combo box items of the parent container.
            /// </summary>
            public class EnumValueVmConverter : IValueConverter
            {
                #region Constructors

                public EnumValueVmConverter(EnumValueVmContainer parent)
                {
                    _Parent = parent;
                }

                #endregion

                #region Convert

                /// <summary>
                /// Searches linearly with object.Equals, so a boxed value matches the item with the
                /// same type and value. Example: with items for A and B, the cell value B returns
                /// B's EnumValueVm, whose Text the combo shows. A value with no matching item is
                /// passed through unchanged.
                /// </summary>
                public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                {
                    foreach (var item in _Parent.Items)
                    {
                        if (Equals(item.Value, value))
                        {
                            return item;
                        }
                    }
                    return value;
                }
                #endregion
                #region ConvertBack

                /// <summary>
                /// Unwraps a selected EnumValueVm back to its raw value; anything else passes
                /// through, so raw values round-trip unchanged.
                /// </summary>
                public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                {
                    var foundEnumValue = value as EnumValueVm;
                    return foundEnumValue != null ? foundEnumValue.Value : value;
                }
                #endregion

                private readonly EnumValueVmContainer _Parent;
            }
            #endregion
        }
        #endregion

        #region Fields

        /// <summary>
        /// Dispatcher of the thread that constructed the adapter. Localization results from the
        /// worker thread are marshalled back through it, so the adapter must be created on the
        /// grid's UI thread.
        /// </summary>
        protected readonly Dispatcher Dispatcher;
        protected readonly ILogger Logger;
        /// <summary>
        /// Name of the view whose parameter subset and order GetParametersForView uses; null means
        /// all parameters in config order.
        /// </summary>
        protected readonly string ViewName;
        private readonly IListClient _List;
        /// <summary>
        /// Non-null while the adapter is attached to a table; UseInlineEdit refuses changes as long
        /// as it is set.
        /// </summary>
        protected AdapterTableEntry AdapterTable;
        /// <summary>
        /// _ActualCulture and _LocalizedObjects together hold the last localization result. The
        /// worker thread writes them and the UI thread reads them, so both are accessed together
        /// under _LocalizedSync.
        /// </summary>
        private System.Globalization.CultureInfo _ActualCulture;
        private LocalizedObjectBase[] _LocalizedObjects;
        /// <summary>
        /// Columns and row cells are both built from this array, so the binding path [i].Content of
        /// column i addresses the i-th CellData of each row. ApplyConfigToTable sets it before any
        /// rows or columns are built.
        /// </summary>
        protected ParameterViewConfig[] ParameterConfig;
        private readonly RelayCommand _InlineEditAcceptCommand;
        private readonly RelayCommand _InlineEditAbortCommand;
        /// <summary>
        /// Cache for InlineEditAcceptChangesToOverridden; null until that property first computes
        /// it.
        /// </summary>
        private bool? _InlineEditAcceptChangesToOverridden;
        private readonly object _LocalizedSync = new object();
        /// <summary>
        /// A single ordered queue for LocalizeObjects calls, so the results of successive culture
        /// changes are stored in the order they were requested.
        /// </summary>
        private readonly CallOrderedContext _CallOrderedContextGetLocalizedText = new CallOrderedContext();
        /// <summary>
        /// Ids of entries this adapter created through an inline add, waiting for the server's Add
        /// notification so OnServerAdd can mark those rows Added.
        /// </summary>
        protected readonly List<long> InlineEditRowsAdded = new List<long>();
        /// <summary>
        /// Ids of entries created through an inline insert; OnServerInsert checks them, and
        /// accepting or aborting clears the list.
        /// </summary>
        protected readonly List<long> InlineEditRowsInserted = new List<long>();

        #endregion

        #region Constructors

        /// <summary>
        /// A null list is accepted; AttachToTableInternal then hooks nothing and leaves the table
        /// untouched.
        /// </summary>
        public TableAdapter(IListClient list, String viewName = null)
        {
            Logger = LogManager.GetLogger(GetType());
            _List = list;
            Dispatcher = Dispatcher.CurrentDispatcher;

            var lm = UIAdjustments.CurrentThreadLanguageManager;
            if (lm != null)
            {
                // Without a language manager on the constructing thread, culture changes are not
                // observed and no translation query is started from here.
                LanguageManagerCultureChangedEventManager.AddListener(lm, this);
            }

            ViewName = viewName;

            _InlineEditAcceptCommand = new RelayCommand(InlineEditAcceptCommandExecuteFunction, InlineEditAcceptCommandCanExecuteFunction);
            _InlineEditAbortCommand = new RelayCommand(InlineEditAbortCommandExecuteFunction, InlineEditAbortCommandCanExecuteFunction);
        }
        #endregion

        #region Protected-Properties

        protected IListClient List
        {
            get { return _List; }
        }

        #endregion

        #region ModifyWithOldValue

        public bool ModifyWithOldValue { get; set; }

        #endregion

        #region AttachToTable

        /// <summary>
        /// An adapter serves one table: attaching the same table again returns without change, and
        /// attaching a different one throws. Otherwise it builds a fresh AdapterTableEntry and
        /// passes it to the virtual AttachToTableInternal, which subclasses can extend.
        /// </summary>
        public void AttachToTable(Table table)
        {
            if (table == null) throw new ArgumentNullException("table");

            if (AdapterTable != null)
            {
                if (!ReferenceEquals(AdapterTable.WeakTable.Target, table))
                {
                    throw new InvalidOperationException("TableAdapter already assigned to Table!");
                }
                return;
            }

            var ate = new AdapterTableEntry
                    {
                        Adapter = this,
                        WeakTable = new WeakReference(table),
                    };
            AttachToTableInternal(ate, table);
        }

        #endregion
        #region DetachTable

        /// <summary>
        /// Throws InvalidOperationException when nothing is attached, and also when the attached
        /// table is still alive and is a different one.
        /// </summary>
        public void DetachTable(Table table)
        {
            if (table == null) throw new ArgumentNullException("table");
            DetachFromTableInternal(AdapterTable, table);
        }

        #endregion
        #region AttachToTableInternal

        /// <summary>
        /// Stores the entry first, so the handlers hooked below and ApplyConfigToTable can reach
        /// the table through AdapterTable.
        /// </summary>
        protected virtual void AttachToTableInternal(AdapterTableEntry ate, Table table)
        {
            AdapterTable = ate;
            // hook event handlers only when we have a list
            var list = List;
            if (list != null)
            {
                list.ListConnectedChanged += ListConnectedChanged;
                list.ListChanged += ListChanged;

                table.BeginningEdit += TableBeginningEdit;
                table.CellEditEnded += TableCellEditEnded;
                table.Deleting += TableOnDeleting;

                var config = list.ParameterConfig;
                if (config != null)
                {
                    ApplyConfigToTable(ate, table, list);
                }
                else
                {
                    // Without a parameter config the table stays disabled until
                    // ListConnectedChanged reports a connected list that has one.
                    table.IsEnabled = false;
                }
            }
        }
        #endregion
        #region DetachFromTableInternal

        /// <summary>
        /// A table that has already been collected counts as a match; only a live, different table
        /// throws. The method unhooks exactly the handlers AttachToTableInternal added and clears
        /// the commands set by ApplyCommandsToTable.
        /// </summary>
        protected virtual void DetachFromTableInternal(AdapterTableEntry ate, Table table)
        {
            if (ate == null)
            {
                throw new InvalidOperationException("TableAdapter is not connected to a table! Could not remove a table!");
            }

            var weakTable = ate.WeakTable.Target as Table;
            if (weakTable != null && !ReferenceEquals(weakTable, table))
            {
                throw new InvalidOperationException("TableAdapter trying to free wrong table!");
            }

            var list = List;
            if (list != null)
            {
                list.ListConnectedChanged -= ListConnectedChanged;
                list.ListChanged -= ListChanged;

                table.BeginningEdit -= TableBeginningEdit;
                table.CellEditEnded -= TableCellEditEnded;
                table.Deleting -= TableOnDeleting;

                // set commands to null
                table.NewItemCommand = null;
                table.NewItemAboveCommand = null;
                table.CopyItemCommand = null;
                table.CutItemCommand = null;
                table.PasteItemCommand = null;
                table.PasteItemAboveCommand = null;
                table.DeleteItemCommand = null;
                table.EditInDialogCommand = null;

                ate.WeakTable = null;
                AdapterTable = null;
            }
        }
        #endregion

        #region Main Methods

        /// <summary>
        /// Exceptions from applying a change are logged and swallowed, so one bad notification does
        /// not propagate into the list client. AdapterTable is set before this handler is hooked
        /// and cleared only after it is unhooked.
        /// </summary>
        private void ListChanged(object sender, ListChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("List Changed: {0}", List.Name);
            }

            var config = List.ParameterConfig.ToArray();
            var weakTable = AdapterTable.WeakTable.Target as Table;
            if (weakTable != null)
            {
                try
                {
                    ListChangedInternal(weakTable, e.Data, config);
                }
                catch (Exception exp)
                {
                    Logger.Error("ListChangedInternal exception", exp);
                }
            }
        }
        /// <summary>
        /// Returns early while the table has no RowDataCollection, which is the case before
        /// ApplyConfigToTable has run. InlineEditHasChanges is captured first so that
        /// InlineEditModified can compare it after the change and refresh the accept and abort
        /// commands only when the flag flips.
        /// </summary>
        private void ListChangedInternal(Table table, EntryData data, IEnumerable<ParameterConfigBase> config)
        {
            var items = table.ItemsSource as RowDataCollection;
            if (items == null)
            {
                return;
            }

            // Check if there are changes
            var oldHasChanges = InlineEditHasChanges;

            // internally call the method, remark that the delegates, MAY NOT be null!
            switch (data.ChangeType)
            {
                case EntryDataChangeType.Clear:
                    {
                        OnServerClear(items);
                        break;
                    }
                case EntryDataChangeType.Sync:
                    {
                        OnServerSync(items, data.Entries);
                        break;
                    }
                case EntryDataChangeType.Add:
                    {
                        OnServerAdd(items, data.Entries);
                        break;
                    }
                case EntryDataChangeType.Insert:
                    {
                        // Id names the existing row before which the new entries go; Value throws
                        // if the notification carries no id.
                        OnServerInsert(items, data.Entries, data.Id.Value);
                        break;
                    }
                case EntryDataChangeType.Remove:
                    {
                        OnServerRemove(items, data.Ids);
                        break;
                    }
                case EntryDataChangeType.Modifiy:
                    {
                        OnServerModify(items, data.Entries);
                        break;
                    }
                default:
                    // An unexpected change type becomes an exception, which ListChanged logs.
                    throw new InvalidOperationException("Unknown Entry.ChangeType!");
            }

            // check if there are changes
            InlineEditModified(oldHasChanges);
        }
        #endregion

        #region CreateRowData

        /// <summary>
        /// Builds one CellData per config entry in config order. A cell's position in the row must
        /// match the [i].Content binding paths set in CreateTableColumns.
        /// </summary>
        protected virtual RowData GetRowDataFromEntry(ListEntryBase entry, IEnumerable<ParameterViewConfig> config)
        {
            var row = CreateRowData(entry);
            foreach (var par in config)
            {
                row.Add(CreateCellData(row, par));
            }

            return row;
        }

        /// <summary>
        /// Overridable factories, so subclasses can use derived row and cell types without changing
        /// how rows are assembled.
        /// </summary>
        protected virtual RowData CreateRowData(ListEntryBase entry)
        {
            var result = new RowData(this, entry);
            return result;
        }

        protected virtual CellData CreateCellData(RowData rowData, ParameterViewConfig cellConfig)
        {
            var result = new CellData(rowData, cellConfig);
            return result;
        }

        #endregion
        #region FindIndexFromEntryId

        /// <summary>
        /// Linear scan that returns the first row with the id, or null if there is none; the
        /// callers treat null as an inconsistent list and throw.
        /// </summary>
        protected static int? FindIndexFromEntryId(RowDataCollection items, long entryId)
        {
            for (var i = 0; i < items.Count; i++)
            {
                if (items[i].Id == entryId)
                {
                    return i;
                }
            }
            return null;
        }

        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Events from other manager types are ignored, but they are still reported as handled by
        /// returning true.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(LanguageManagerCultureChangedEventManager))
            {
                StartQueryLocalizedText(System.Threading.Thread.CurrentThread.CurrentUICulture);
            }

            return true;
        }
        /// <summary>
        /// Skips the query when the stored result already belongs to this culture, comparing names
        /// without case. Localization objects are collected on the calling thread from the current
        /// parameter config; only the LocalizeObjects call runs on the ordered worker queue.
        /// </summary>
        private void StartQueryLocalizedText(System.Globalization.CultureInfo culture)
        {
            if (_ActualCulture != null && String.Compare(_ActualCulture.Name, culture.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }

            var localizedObjects = new List<LocalizedObjectBase>();
            FillLocalizationObjects(_List, localizedObjects);

            CallAsyncHelper.CallClientOrdered(
                _CallOrderedContextGetLocalizedText,
                this,
                p =>
                {
                    // Runs on the worker thread; only the two shared fields are touched under the
                    // lock.
                    var result = _List.LocalizeObjects(localizedObjects, culture);
                    lock (_LocalizedSync)
                    {
                        _LocalizedObjects = result.ToArray();
                        _ActualCulture = culture;
                    }

                    // Applied through the captured Dispatcher because the header and enum view
                    // models are bound to UI elements. The culture is passed along so
                    // ApplyLocalization drops this result if a newer request has already replaced
                    // it.
                    Dispatcher.BeginInvoke(
                        new Action<System.Globalization.CultureInfo, Table>((c, t) => ApplyLocalization(c, t)),
                        new object[] { culture, null });
                },
                (p, exp) => p.Logger.Error("Error during LocalizeObjects", exp));
        }

        #endregion

        #region Language / LocalizeObjects

        /// <summary>
        /// Each parameter config adds its own localizable objects. The method returns silently on a
        /// null target list, a null list client, or a list without config.
        /// </summary>
        protected virtual void FillLocalizationObjects(
            IListClient list,
            List<LocalizedObjectBase> localizedObjects)
        {
            if (localizedObjects == null) return;
            if (list == null) return;
            if (list.ParameterConfig == null) return;

            foreach (var paraConfig in list.ParameterConfig)
            {
                paraConfig.FillLocalizationObjects(localizedObjects);
            }
        }

        /// <summary>
        /// Returns false when nothing is cached yet or the cache holds another culture;
        /// ApplyConfigToTable then starts a query. Example: cached de-DE and requested en-US gives
        /// false. A null culture skips the comparison and applies whatever is cached. The return
        /// value is still true when the adapter is detached, because it only reports the state of
        /// the cache.
        /// </summary>
        private bool ApplyLocalization(System.Globalization.CultureInfo culture, Table table = null)
        {
            LocalizedObjectBase[] localizedObjects = null;
            System.Globalization.CultureInfo wishCulture = null;
            // Both fields are copied under the lock so that the array and the culture always come
            // from the same result.
            lock (_LocalizedSync)
            {
                localizedObjects = _LocalizedObjects;
                wishCulture = _ActualCulture;
            }

            if (wishCulture == null || localizedObjects == null) return false;
            // Check if the result is really the wanted culture
            if (culture != null && string.Compare(wishCulture.Name, culture.Name, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            if (AdapterTable != null)
            {
                var wTable = AdapterTable.WeakTable.Target as Table;
                if (wTable != null)
                {
                    ApplyHeaderTranslations(AdapterTable.HeaderTranslations, localizedObjects);
                    ApplyEnumTranslations(AdapterTable.EnumTranslations, localizedObjects);
                    ApplyOtherTranslations(wTable, localizedObjects);
                }
            }

            return true;
        }

        /// <summary>
        /// For each header, the first LocalizedHeader with an ordinally equal key wins. A match
        /// with null text falls back to the key itself, and no match leaves the text unchanged. The
        /// filter is rebuilt for each header, so the cost is the number of headers times the number
        /// of localized objects.
        /// </summary>
        protected virtual void ApplyHeaderTranslations(
            IEnumerable<HeaderTranslationVm> headerTranslationVms,
            LocalizedObjectBase[] localizedObjects)
        {
            foreach (var vm in headerTranslationVms)
            {
                var localizedHeader = localizedObjects
                    .Select(p => p as LocalizedHeader)
                    .Where(p => p != null)
                    .FirstOrDefault(p => String.CompareOrdinal(p.HeaderKey, vm.Key) == 0);
                if (localizedHeader != null)
                {
                    if (localizedHeader.LocalizedText == null)
                    {
                        vm.Text = localizedHeader.HeaderKey;
                    }
                    else
                    {
                        vm.Text = localizedHeader.LocalizedText;
                    }
                }
            }
        }
        /// <summary>
        /// Matches containers to LocalizedEnumInfo by ordinal parameter name; the first match is
        /// applied, and containers without a match keep their texts.
        /// </summary>
        protected virtual void ApplyEnumTranslations(
            List<EnumValueVmContainer> enumTranslations,
            LocalizedObjectBase[] localizedObjects)
        {
            // join to localized, where we have an association
            var localizedEnumInfoArray = localizedObjects
                    .Select(p => p as LocalizedEnumInfo)
                    .Where(p => p != null)
                    .ToArray();

            foreach (var et in enumTranslations)
            {
                var foundLocalizedEnumInfo = localizedEnumInfoArray.FirstOrDefault(p => String.CompareOrdinal(p.ParameterName, et.ParameterName) == 0);
                if (foundLocalizedEnumInfo != null)
                {
                    et.ApplyTexts(foundLocalizedEnumInfo);
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses that have other localizable UI on the table.
        /// </summary>
        protected virtual void ApplyOtherTranslations(Table table, LocalizedObjectBase[] localizedObjects)
        {
        }
        #endregion

        #region ListConnectedChanged

        /// <summary>
        /// A connection with a loaded config rebuilds the whole table through ApplyConfigToTable. A
        /// disconnect or a missing config only disables the table and leaves its rows in place.
        /// </summary>
        private void ListConnectedChanged(object sender, ListConnectedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("List Connected Changed: {0}, {1}", e.List.Name, e.IsConnected);
            }
            // Check if list-config is loaded
            var config = e.List.ParameterConfig;
            if (e.IsConnected && config != null)
            {
                // Config was loaded
                var weakTable = AdapterTable.WeakTable.Target as Table;
                if (weakTable != null)
                {
                    ApplyConfigToTable(AdapterTable, weakTable, e.List);
                }
            }
            else
            {
                // Config was cleared (because of an error probably)
                var weakTable = AdapterTable.WeakTable.Target as Table;
                if (weakTable != null)
                {
                    weakTable.IsEnabled = false;
                }
            }
        }
        #endregion

        #region Config / Creation of columns

        /// <summary>
        /// Also runs again on each reconnect, which is why it first clears the columns and replaces
        /// ItemsSource. ParameterConfig is set first because both OnServerSync and
        /// CreateTableColumns read it.
        /// </summary>
        protected virtual void ApplyConfigToTable(AdapterTableEntry ate, Table table, IListClient list)
        {
            if (table == null) throw new ArgumentNullException("table");
            if (list == null) throw new ArgumentNullException("list");

            ParameterConfig = this.GetParametersForView(list, ViewName);

            var tableParent = (GridViewDataControl)table;
            tableParent.AutoGenerateColumns = false;
            table.ClearColumns();

            // set data control settings
            tableParent.IsSynchronizedWithCurrentItem = true;
            tableParent.CanUserSortColumns = false;
            table.CanUserGroupRows = false;
            table.CheckForChanges = true;

            // set validation mode
            tableParent.ValidatesOnDataErrors = GridViewValidationMode.InEditMode;

            // set editing mode
            PrepareTableForInlineEditing(table, UseInlineEdit);

            // apply commands
            ApplyCommandsToTable(table, list, ParameterConfig);
            // apply table settings
            ApplySettingsToTable(table);

            // create item source
            var rowCollection = new RowDataCollection();
            table.ItemsSource = rowCollection;
            // fill newly
            OnServerSync(rowCollection, list.ServerList.Cast<ListEntryBase>());
            // create columns
            var tableColumns = CreateTableColumns(ate);
            tableParent.Columns.AddRange(tableColumns);

            table.IsEnabled = true;

            var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // Applies a cached translation if it matches the UI culture; otherwise it queues a
            // query whose result is applied later through the dispatcher.
            if (!ApplyLocalization(culture, table))
            {
                StartQueryLocalizedText(culture);
            }
        }
        /// <summary>
        /// Gets the parameter config to be used by the TableAdapter
        /// </summary>
        /// <param name="list">The list, which access is available</param>
        /// <param name="viewName">The view</param>
        /// <returns>A sequence of ParameterViewConfigs indicating the parameters as well as the way to display it</returns>
        protected virtual ParameterViewConfig[] GetParametersForView(IListClient list, string viewName)
        {
            // A null viewName or a list without views yields all parameters in config order. A
            // named view that is not found falls back to the first view. Within a view, parameters
            // follow the view's order and are matched to configs by name without case; unknown
            // names are dropped. Example: a view listing b, x, a over configs a and b yields b,
            // then a.
            if (list == null) throw new ArgumentNullException("list");

            if (viewName == null)
            {
                return list.ParameterConfig.Select(p => new ParameterViewConfig(p)).ToArray();
            }

            List<ParameterViewConfig> resultList;
            if (list.Views == null || !list.Views.Any())
            {
                resultList = list.ParameterConfig.Select(p => new ParameterViewConfig(p)).ToList();
            }
            else
            {
                var view = list.Views.FirstOrDefault(p => string.Equals(p.Name, viewName, StringComparison.OrdinalIgnoreCase));
                if (view == null)
                {
                    view = list.Views.First();
                }

                resultList = new List<ParameterViewConfig>();
                foreach (var param in view.Parameters)
                {
                    var paraConfig = list.ParameterConfig.FirstOrDefault(p => String.Compare(p.Name, param.ParameterName, StringComparison.OrdinalIgnoreCase) == 0);
                    if (paraConfig != null)
                    {
                        resultList.Add(new ParameterViewConfig(paraConfig, param));
                    }
                }
            }
            return resultList.ToArray();
        }

        /// <summary>
        /// Creates new command instances on every call; DetachFromTableInternal sets them back to
        /// null.
        /// </summary>
        protected virtual void ApplyCommandsToTable(Table table, IListClient list, IEnumerable<ParameterViewConfig> config)
        {
            // Add item commands
            table.NewItemCommand = new RelayCommand(AddItemExecuteFunction, AddItemCanExecuteFunction);
            table.NewItemAboveCommand = new RelayCommand(AddItemAboveExecuteFunction, AddItemAboveCanExecuteFunction);
            table.CopyItemCommand = new RelayCommand(CopyItemExecuteFunction, CopyItemCanExecuteFunction);
            table.CutItemCommand = new RelayCommand(CutItemExecuteFunction, CutItemCanExecuteFunction);
            table.PasteItemCommand = new RelayCommand(PasteItemExecuteFunction, PasteItemCanExecuteFunction);
            table.PasteItemAboveCommand = new RelayCommand(PasteItemAboveExecuteFunction, PasteItemAboveCanExecuteFunction);
            table.DeleteItemCommand = new RelayCommand(DeleteItemExecuteFunction, DeleteItemCanExecuteFunction);
            table.EditInDialogCommand = new RelayCommand(EditInDialogExecuteFunction, EditInDialogCanExecuteFunction);
        }

        /// <summary>
        /// Enables the grid's own delete, insert and dialog-edit features; deletions are
        /// intercepted by TableOnDeleting.
        /// </summary>
        protected virtual void ApplySettingsToTable(Table table)
        {
            // Set all commands
            table.CanUserDeleteRows = true;
            table.CanUserInsertRows = true;
            table.CanUserEditInDialog = true;
            // Use ContextMenu
            table.IsContextMenuColumnVisible = true;
        }
        #endregion

        #region Commands

        /// <summary>
        /// The dialog edits a clone of the entry wrapped in a cloned row, so the original row stays
        /// untouched unless the dialog returns true. With inline edit, the clone's data is copied
        /// into the original row; otherwise the edited and original entries go straight to the
        /// server as a modify.
        /// </summary>
        protected virtual void EditInDialogExecuteFunction(Object obj)
        {
            var viewModel = obj as TableEditRowData;
            if (viewModel != null)
            {
                var orgRowData = viewModel.SelectedItem as RowData;
                if (orgRowData != null)
                {
                    // In explicit locking mode the row is locked before the dialog opens; when the
                    // lock fails, AquireLock has already shown the error.
                    if (_List.LockingMode == ServerLockingMode.Explicit && !AquireLock(orgRowData))
                    {
                        return;
                    }

                    var cancelled = false;
                    try
                    {
                        var newEntry = (ListEntryBase)orgRowData.Entry.Clone();
                        var newRow = orgRowData.CloneWithNewEntry(newEntry);
                        newRow.InDialogMode = true;

                        // The view model keeps pointing to the cloned row after the dialog closes.
                        viewModel.SelectedItem = newRow;

                        var dialog = new TableEditRowDialog(viewModel);
                        dialog.ShowInTaskbar = false;
                        dialog.Owner = UIAdjustments.ActiveWindow;

                        // Null and false from ShowDialog are both treated as cancelled.
                        var result = dialog.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            var newRowData = viewModel.SelectedItem as RowData;
                            if (newRowData != null)
                            {
                                if (UseInlineEdit)
                                {
                                    orgRowData.AcceptData(newRowData);
                                }
                                else
                                {
                                    OnUserEdit(orgRowData, newRowData.Entry, orgRowData.Entry);
                                }
                            }
                        }
                        else
                        {
                            // dialog was cancelled
                            // Treat this as if inline-edit were true
                            cancelled = true;
                        }
                    }
                    finally
                    {
                        // The lock is kept for an accepted inline edit and for a row with pending
                        // inline changes; it is released after a direct server modify, and on
                        // cancel for an unmodified row.
                        if (!UseInlineEdit || (cancelled && orgRowData.InlineEditState == RowDataInlineEditState.Unmodified))
                        {
                            if (_List.LockingMode == ServerLockingMode.Explicit)
                            {
                                ReleaseLock(orgRowData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rows that are no longer Unmodified are treated as already locked, so only an Unmodified
        /// row acquires a lock here. When the lock fails, the edit is cancelled after the error
        /// message has been shown.
        /// </summary>
        private void TableBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            var rowData = e.Row.DataContext as RowData;
            if (rowData != null && rowData.InlineEditState == RowDataInlineEditState.Unmodified)
            {
                if (_List.LockingMode == ServerLockingMode.Explicit)
                {
                    var res = AquireLock(rowData);
                    if (!res)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }
        /// <summary>
        /// Releases the lock taken by TableBeginningEdit when the edit left the row Unmodified,
        /// whether it was cancelled or committed without changed cells. Example: a user opens a
        /// cell and presses escape; the row stays Unmodified, so its lock is released.
        /// </summary>
        private void TableCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            var rowData = e.Cell.ParentRow.DataContext as RowData;
            if (rowData == null)
            {
                return;
            }

            if (e.EditAction != GridViewEditAction.Cancel && rowData.Any(i => i.IsChanged))
            {
                // prevent lock release
                return;
            }

            if (rowData.InlineEditState == RowDataInlineEditState.Unmodified)
            {
                if (_List.LockingMode == ServerLockingMode.Explicit)
                {
                    ReleaseLock(rowData);
                }
            }
        }

        /// <summary>
        /// The selected rows go to OnUserRemove; in direct mode they leave the collection only when
        /// the server's Remove notification arrives, and in inline mode they are only marked.
        /// </summary>
        private void TableOnDeleting(object sender, GridViewDeletingEventArgs args)
        {
            OnUserRemove(args.Items.OfType<RowData>());
            // We cancel the delete action, because we never want the table operation to remove the item
            args.Cancel = true;
        }

        #region Lock

        protected bool AquireLock(RowData rowData)
        {
            return AquireLock(new[] { rowData });
        }

        /// <summary>
        /// Locks all given rows in one server call by entry id. On failure it shows the server's
        /// per-row messages and returns false, leaving the caller to decide whether to continue.
        /// </summary>
        protected virtual bool AquireLock(IEnumerable<RowData> rowDatas)
        {
            if (rowDatas == null) throw new ArgumentNullException("rowDatas");

            var result = _List.ServerListTryLock(rowDatas.Select(p => p.Entry.Id));
            if (!result.Success)
            {
                ShowLockError(rowDatas, result);
                return false;
            }
            return true;
        }
        protected void ShowLockError(RowData rowData, TryLockResult res)
        {
            ShowLockError(new[] { rowData }, res);
        }

        /// <summary>
        /// Overridable presentation of a lock failure; the base version joins the result's
        /// RowInformation lines into a message box owned by the active window.
        /// </summary>
        protected virtual void ShowLockError(IEnumerable<RowData> rowDatas, TryLockResult res)
        {
            MessageBox.Show(UIAdjustments.ActiveWindow, String.Join(Environment.NewLine, res.RowInformation), Resources.Fehler);
        }

        protected void ReleaseLock(RowData rowData)
        {
            ReleaseLock(new[] { rowData });
        }

        /// <summary>
        /// Unlocks all given rows in one server call by row id.
        /// </summary>
        protected virtual void ReleaseLock(IEnumerable<RowData> rowDatas)
        {
            _List.ServerListUnlock(rowDatas.Select(p => p.Id));
        }

        #endregion

        protected virtual bool EditInDialogCanExecuteFunction(object arg)
        {
            return true;
        }
        /// <summary>
        /// Inserts below the given row by inserting before the next server entry, or appends when
        /// the row is last; with no row it appends, and a row not found in ServerList adds nothing.
        /// Example: with ids 5, 7 and 9, row 7 inserts before 9 and row 9 appends.
        /// </summary>
        protected virtual void AddItemExecuteFunction(object o)
        {
            var row = o as RowData;
            if (row != null)
            {
                // Positions come from the client's ServerList, not from the grid's collection.
                var entries = _List.ServerList.Cast<ListEntryBase>().ToArray();
                for (var i = 0; i < entries.Length; i++)
                {
                    if (entries[i].Id == row.Id)
                    {
                        if (i + 1 >= entries.Length)
                        {
                            OnUserAdd(null);
                        }
                        else
                        {
                            OnUserInsert(entries[i + 1].Id, null);
                        }
                        break;
                    }
                }
            }
            else
            {
                OnUserAdd(null);
            }
        }
        protected virtual bool AddItemCanExecuteFunction(object arg)
        {
            return true;
        }

        /// <summary>
        /// Inserts before the row itself. Example with ids [5, 7, 9] and row 9: insert before 9.
        /// Does nothing without a row.
        /// </summary>
        protected virtual void AddItemAboveExecuteFunction(object o)
        {
            // A row whose id is not in ServerList inserts nothing.
            var row = o as RowData;
            if (row != null)
            {
                var entries = _List.ServerList.Cast<ListEntryBase>().ToArray();
                for (var i = 0; i < entries.Length; i++)
                {
                    if (entries[i].Id == row.Id)
                    {
                        if (i == 0)
                        {
                            OnUserInsert(row.Id, null);
                        }
                        else
                        {
                            OnUserInsert(entries[i].Id, null);
                        }
                        break;
                    }
                }
            }
        }
        protected virtual bool AddItemAboveCanExecuteFunction(object arg)
        {
            return true;
        }
        /// <summary>
        /// Copy, cut and paste are off by default: execute does nothing and can-execute returns
        /// false, so a subclass has to override both.
        /// </summary>
        protected virtual void CopyItemExecuteFunction(object o)
        {
        }
        protected virtual bool CopyItemCanExecuteFunction(object arg)
        {
            return false;
        }
        protected virtual void CutItemExecuteFunction(object o)
        {
        }
        protected virtual bool CutItemCanExecuteFunction(object arg)
        {
            return false;
        }
        protected virtual void PasteItemExecuteFunction(object o)
        {
        }
        protected virtual bool PasteItemCanExecuteFunction(object arg)
        {
            return false;
        }
        protected virtual void PasteItemAboveExecuteFunction(object o)
        {
        }
        protected virtual bool PasteItemAboveCanExecuteFunction(object arg)
        {
            return false;
        }
        protected virtual void DeleteItemExecuteFunction(object o)
        {
            // Expects the selection as an ObservableCollection<object>; Cast throws
            // InvalidCastException if any selected item is not a RowData. Copying into a list
            // fixes the set of rows before the removal starts.
            var item = o as ObservableCollection<object>;
            if (item != null)
            {
                var items = new List<RowData>(item.Cast<RowData>());
                OnUserRemove(items);
            }
        }
        protected virtual bool DeleteItemCanExecuteFunction(object arg)
        {
            return true;
        }

        #endregion
        #region OnUserXXXXX

        /// <summary>
        /// Inline mode only locks and marks the rows and sends nothing; direct mode asks the server
        /// to remove the entry ids at once.
        /// </summary>
        protected virtual void OnUserRemove(IEnumerable<RowData> items)
        {
            if (UseInlineEdit)
            {
                InlineEditRowDeleted(items);
                return;
            }
            _List.ServerListTryRemoveRange(items.Select(p => p.Entry.Id));
        }
        /// <summary>
        /// A null item or a null entry adds a blank entry. Inline mode creates the entry on the
        /// server right away and records its id; the direct path passes false where the inline path
        /// passes true.
        /// </summary>
        protected virtual void OnUserAdd(RowData item)
        {
            if (UseInlineEdit)
            {
                InlineEditRowAdded(item);
                return;
            }

            ListEntryBase entry = null;
            if (item != null)
            {
                entry = item.Entry;
            }

            if (entry == null)
            {
                _List.ServerListTryAdd(false);
            }
            else
            {
                _List.ServerListTryAdd(entry, false);
            }
        }
        /// <summary>
        /// id is the entry before which the new entry is inserted.
        /// </summary>
        protected virtual void OnUserInsert(long id, RowData item)
        {
            if (UseInlineEdit)
            {
                InlineEditRowInserted(id, item);
                return;
            }

            ListEntryBase entry = null;
            if (item != null)
            {
                entry = item.Entry;
            }

            _List.ServerListTryInsert(id, entry, false);
        }
        /// <summary>
        /// Inline mode only marks the row Modified and keeps the data local; direct mode sends a
        /// modify with the new entry and, if given, the original one.
        /// </summary>
        protected virtual void OnUserEdit(RowData row, ListEntryBase item, ListEntryBase orgItem = null)
        {
            if (UseInlineEdit)
            {
                InlineEditInformEditCell(row, null, null);
                return;
            }

            _List.ServerListTryModify(item.Id, item, orgItem);
        }

        /// <summary>
        /// Lets other classes in this assembly reach the same edit path that the dialog uses.
        /// </summary>
        internal void DoEditItem(RowData row, ListEntryBase item, ListEntryBase orgItem = null)
        {
            OnUserEdit(row, item, orgItem);
        }
        #endregion

        #region CreateTableColumns

        /// <summary>
        /// Also writes each config's BindingPath, so the config records the path its column uses.
        /// propertyIndex advances only for created columns. The base CreateTableColumn always
        /// returns a column, so with it the index equals the config position and therefore the cell
        /// position in each RowData.
        /// </summary>
        protected virtual IEnumerable<GridViewColumn> CreateTableColumns(AdapterTableEntry ate)
        {
            var result = new List<GridViewColumn>();
            var propertyIndex = 0;
            foreach (var parConfig in ParameterConfig)
            {
                // Remark: Make sure the Property path matches the RowData class
                var propertyPath = parConfig.BindingPath = string.Format("[{0}].Content", propertyIndex);

                var column = CreateTableColumn(ate, propertyIndex, propertyPath, parConfig);
                if (column != null)
                {
                    // The column name is the untranslated parameter name; only the header shows
                    // translated text.
                    column.Name = parConfig.ParameterConfig.Name;
                    CreateHeaderTranslation(ate, column, parConfig);
                    result.Add(column);
                    ++propertyIndex;
                }
            }
            return result;
        }

        /// <summary>
        /// Binds the header to the view model's Text and keeps the view model in the entry, so
        /// later translations update the header in place.
        /// </summary>
        protected void CreateHeaderTranslation(AdapterTableEntry ate, GridViewColumn column, ParameterViewConfig config)
        {
            Binding binding = new Binding();
            binding.Path = new PropertyPath("Text");
            var headerTranslation = new HeaderTranslationVm(config);
            binding.Source = headerTranslation;
            BindingOperations.SetBinding(column, GridViewColumn.HeaderProperty, binding);

            ate.HeaderTranslations.Add(headerTranslation);
        }

        /// <summary>
        /// Creates a column from the specified parameter as well as the index and property-path
        /// </summary>
        /// <param name="tableEntry">The adapter table entry.</param>
        /// <param name="columnIndex">The zero-based column index.</param>
        /// <param name="propertyPath">The property path.</param>
        /// <param name="config">The parameter config.</param>
        /// <returns>
        /// The newly created column
        /// </returns>
        protected virtual GridViewColumn CreateTableColumn(AdapterTableEntry tableEntry, int columnIndex, string propertyPath, ParameterViewConfig config)
        {
            // Read-only when the parameter is, or when a view config exists with Writable set to
            // false.
            var isReadOnly = config.ParameterConfig.IsReadOnly || (config.ViewConfig != null && config.ViewConfig.Writable == false);
            // The checks run in the order bool, enum, double, int and then everything else, so the
            // first kind that matches decides the column type.
            if (config.ParameterConfig.ValueType == typeof(bool))
            {
                var boolColumn = new GridViewCheckBoxColumn();
                boolColumn.IsReadOnly = isReadOnly;
                boolColumn.DataType = typeof(System.Boolean);
                boolColumn.EditTriggers = GridViewEditTriggers.PrimaryTap;
                boolColumn.AutoSelectOnEdit = true;
                var boolBinding = new Binding();
                boolBinding.Path = new PropertyPath(propertyPath);
                boolColumn.DataMemberBinding = boolBinding;
                boolColumn.EditTriggers = GridViewEditTriggers.PrimaryTap;
                return boolColumn;
            }

            var paraEnumConfig = config.ParameterConfig as ParameterEnumConfig;
            if (paraEnumConfig != null)
            {
                var enumColumn = new GridViewComboBoxColumn();
                enumColumn.IsReadOnly = isReadOnly;

                var container = new EnumValueVmContainer(paraEnumConfig);
                tableEntry.EnumTranslations.Add(container);

                // The items and the converter share one container, so a translated Text shows in
                // both the drop-down list and the selected value.
                enumColumn.ItemsSource = container.Items;
                enumColumn.DataType = paraEnumConfig.ValueType;
                var enumBinding = new Binding();
                enumBinding.Path = new PropertyPath(propertyPath);
                enumBinding.Converter = container.CreateConverter();
                enumColumn.DataMemberBinding = enumBinding;
                enumColumn.DisplayMemberPath = "Text";
                return enumColumn;
            }

            var column = new GridViewDataColumn();
            column.IsReadOnly = isReadOnly;
            column.DataType = config.ParameterConfig.ValueType;
            var binding = new Binding();
            binding.Path = new PropertyPath(propertyPath);
            column.DataMemberBinding = binding;

            var doubleValueConfig = config.ParameterConfig as ParameterConfigValue<double>;
            if (doubleValueConfig != null)
            {
                Table.SetMinValue(column, doubleValueConfig.Min);
                Table.SetMaxValue(column, doubleValueConfig.Max);

                // Builds a format with a zero before the point and DecimalPlaces zeros after it.
                // Example: DecimalPlaces 2 gives 0.00. A null DecimalPlaces leaves 0., because the
                // lifted comparison i < null is false.
                var dataFormatString = "0.";
                for (var i = 0;
                     (i < doubleValueConfig.DecimalPlaces) && doubleValueConfig.DecimalPlaces.HasValue;
                     i++)
                {
                    dataFormatString += "0";
                }
                column.DataFormatString = dataFormatString;
                return column;
            }

            var intValueConfig = config.ParameterConfig as ParameterConfigValue<int>;
            if (intValueConfig != null)
            {
                // int limits are widened to double? for the shared min and max attached
                // properties; null limits stay null.
                Table.SetMinValue(column, intValueConfig.Min == null ? (double?)null : (double)intValueConfig.Min);
                Table.SetMaxValue(column, intValueConfig.Max == null ? (double?)null : (double)intValueConfig.Max);
                return column;
            }
            return column;
        }
        #endregion
        #region Server-Responses

        /// <summary>
        /// Rebuilds the whole collection from the server entries in server order, but reuses the
        /// existing RowData for rows with pending inline edits so local changes survive. Modified
        /// and Removed rows receive the fresh server entry as OriginalEntry, so an abort restores
        /// the latest server state; Added rows are kept as they are. Old rows missing from entries
        /// disappear. The lookup is linear for each entry.
        /// </summary>
        protected virtual void OnServerSync(
            RowDataCollection items,
            IEnumerable<ListEntryBase> entries)
        {
            // Captured before Clear, because Clear empties the collection that is searched below.
            var old = new List<RowData>(items);
            items.Clear();

            foreach (var entry in entries)
            {
                var row = GetRowDataFromEntry(entry, ParameterConfig);


                var foundId = old.FirstOrDefault(p => p.Id == entry.Id);
                if (foundId != null)
                {
                    switch (foundId.InlineEditState)
                    {
                        case RowDataInlineEditState.Modified:
                        case RowDataInlineEditState.Removed:
                            foundId.OriginalEntry = entry;
                            row = foundId;
                            break;
                        case RowDataInlineEditState.Added:
                        case RowDataInlineEditState.AddedAndRemoved:
                            row = foundId;
                            break;
                        default:
                            break;
                    }
                }


                items.Add(row);

            }
        }
        protected virtual void OnServerClear(RowDataCollection items)
        {
            items.Clear();
        }
        /// <summary>
        /// Entries whose ids were recorded by an inline add are marked Added and removed from the
        /// pending list. They are locked in one call after the loop unless the server already
        /// reports them as locked by this client. A failed lock shows the error, but the row is
        /// still added.
        /// </summary>
        protected virtual void OnServerAdd(
            RowDataCollection items,
            IEnumerable<ListEntryBase> entries)
        {
            var aquireLockList = new List<RowData>();
            foreach (var entry in entries)
            {
                var row = GetRowDataFromEntry(entry, ParameterConfig);
                if (InlineEditRowsAdded.Any(p => p == entry.Id))
                {
                    InlineEditRowsAdded.Remove(entry.Id);
                    // Modify state and aquire the lock!
                    row.InlineEditState = RowDataInlineEditState.Added;

                    if (row.Entry.LockedBy == null || row.Entry.LockedBy.ClientId != _List.ClientInfo.ClientId)
                    {
                        aquireLockList.Add(row);
                    }
                }
                items.Add(row);
            }

            if (aquireLockList.Count > 0)
            {
                AquireLock(aquireLockList);
            }
        }

        /// <summary>
        /// New rows go in at the anchor's index in order, pushing the anchor down, so they end up
        /// just above it. Example: rows 5, 7 and 9 with anchor 7 and entries 20 and 21 give 5, 20,
        /// 21, 7, 9. An anchor missing from the collection throws before anything is inserted.
        /// </summary>
        protected virtual void OnServerInsert(
            RowDataCollection items,
            IEnumerable<ListEntryBase> entries,
            long id)
        {
            var index = FindIndexFromEntryId(items, id);
            if (index == null)
            {
                throw new InvalidOperationException("Something is wrong with the list. Could not find index from id!");
            }

            var insertIndex = index.Value;
            var aquireLockList = new List<RowData>();
            foreach (var entry in entries)
            {
                var parametersFromEntry = GetRowDataFromEntry(entry, ParameterConfig);
                if (InlineEditRowsInserted.Any(p => p == entry.Id))
                {
                    // Modify state and aquire the lock!
                    parametersFromEntry.InlineEditState = RowDataInlineEditState.Added;
                    if (parametersFromEntry.Entry.LockedBy == null || parametersFromEntry.Entry.LockedBy.ClientId != _List.ClientInfo.ClientId)
                    {
                        aquireLockList.Add(parametersFromEntry);
                    }
                }
                items.Insert(insertIndex, parametersFromEntry);
                insertIndex++;
            }
            if (aquireLockList.Count > 0)
            {
                AquireLock(aquireLockList);
            }
        }

        /// <summary>
        /// Each id is looked up again because every RemoveAt shifts the later indices. An unknown
        /// id throws, and the ids before it have already been removed.
        /// </summary>
        protected virtual void OnServerRemove(
            RowDataCollection items,
            IEnumerable<long> ids)
        {
            foreach (var id in ids)
            {
                // Find the item of the list with the id
                var index = FindIndexFromEntryId(items, id);
                if (index == null)
                {
                    throw new InvalidOperationException("Unknown id was modified");
                }

                // remove this value
                items.RemoveAt(index.Value);
            }
        }


        /// <summary>
        /// When true, OnServerModify updates Unmodified rows in place instead of replacing their
        /// RowData objects.
        /// </summary>
        [DefaultValue(false)]
        public bool UpdateCell { get; set; }
        /// <summary>
        /// Has an effect only together with UpdateCell: after the in-place update it also asks the
        /// collection to refresh the row for filtering.
        /// </summary>
        [DefaultValue(false)]
        public bool UpdateCellRefreshRow { get; set; }

        /// <summary>
        /// Rows with a pending inline edit keep their local data; only an existing OriginalEntry is
        /// replaced with a clone of the server entry, so an abort restores the newest server
        /// version. Unmodified rows take the server data, either in place with UpdateCell or by
        /// swapping in a new RowData. An unknown id throws and stops the rest of the batch.
        /// </summary>
        protected virtual void OnServerModify(
            RowDataCollection items,
            IEnumerable<ListEntryBase> entries)
        {
            foreach (var entry in entries)
            {
                // Find the item of the list with the id
                var index = FindIndexFromEntryId(items, entry.Id);
                if (index == null)
                {
                    throw new InvalidOperationException("Unknown id was modified");
                }
                var row = items[index.Value];
                if (row.InlineEditState != RowDataInlineEditState.Unmodified)
                {
                    if (row.OriginalEntry != null)
                    {
                        row.OriginalEntry = (ListEntryBase)entry.Clone();
                    }
                    continue;
                }

                // replace the value
                var newData = GetRowDataFromEntry(entry, ParameterConfig);
                if (UpdateCell)
                {
                    row.UpdateFromServer(newData);
                    if (UpdateCellRefreshRow)
                    {
                        items.RefreshRowsForFilter(row, index.Value);
                    }
                }
                else
                {
                    items[index.Value] = newData;
                }
            }
        }
        #endregion

        #region InlineEditing

        private bool _UseInlineEdit;
        /// <summary>
        /// Cannot change while a table is attached, because ApplyConfigToTable reads it to set
        /// read-only mode and every OnUser method branches on it. Set it before AttachToTable.
        /// </summary>
        [DefaultValue(false)]
        public bool UseInlineEdit
        {
            get { return _UseInlineEdit; }
            set
            {
                if (AdapterTable != null)
                {
                    throw new InvalidOperationException("You must not change the inline-edit mode, while the adapter is connected to a table!");
                }
                _UseInlineEdit = value;
            }
        }

        protected void PrepareTableForInlineEditing(Table table, bool useInlineEditing)
        {
            if (useInlineEditing)
            {
                table.IsReadOnly = false;
            }
            else
            {
                table.IsReadOnly = true;
            }
        }

        internal bool InformEditCell(RowData row, CellData cell, Object newValue)
        {
            return InlineEditInformEditCell(row, cell, newValue);
        }

        /// <summary>
        /// Only the first edit of an Unmodified row changes anything: it saves a clone of the entry
        /// as OriginalEntry and marks the row Modified. Later edits, and edits of rows that are
        /// already Added or Removed, leave the state alone. The method always returns true.
        /// </summary>
        protected bool InlineEditInformEditCell(RowData row, CellData cell, Object newValue)
        {
            if (row == null) throw new ArgumentNullException("row");

            if (row.InlineEditState == RowDataInlineEditState.Unmodified)
            {
                var oldHasChanges = InlineEditHasChanges;
                row.OriginalEntry = (ListEntryBase)row.Entry.Clone();
                row.InlineEditState = RowDataInlineEditState.Modified;
                InlineEditModified(oldHasChanges);
            }

            return true;
        }

        /// <summary>
        /// Locks all Unmodified rows in one call first; if that fails, no row is marked. Then
        /// Unmodified rows save their entry, Added rows save theirs and become AddedAndRemoved, and
        /// every other row becomes Removed; Modified rows keep their earlier snapshot.
        /// </summary>
        protected void InlineEditRowDeleted(IEnumerable<RowData> row)
        {
            if (row == null) throw new ArgumentNullException("row");

            var toLock = new List<RowData>();
            foreach (var p in row)
            {
                if (p.InlineEditState == RowDataInlineEditState.Unmodified)
                {
                    toLock.Add(p);
                }
            }

            if (toLock.Count > 0)
            {
                // Aquire the locks
                var lockResult = AquireLock(toLock);
                if (!lockResult)
                {
                    return;
                }
            }

            var oldHasChanges = InlineEditHasChanges;
            foreach (var p in row)
            {
                if (p.InlineEditState == RowDataInlineEditState.Unmodified)
                {
                    p.OriginalEntry = (ListEntryBase)p.Entry.Clone();
                }

                if (p.InlineEditState == RowDataInlineEditState.Added)
                {
                    p.OriginalEntry = (ListEntryBase)p.Entry.Clone();
                    p.InlineEditState = RowDataInlineEditState.AddedAndRemoved;
                }
                else
                {
                    p.InlineEditState = RowDataInlineEditState.Removed;
                }
            }
            InlineEditModified(oldHasChanges);
        }

        /// <summary>
        /// Unlike an edit, the add goes to the server at once. The returned entry's id is recorded
        /// so OnServerAdd can mark and lock the arriving row, and an abort can remove the entry
        /// again.
        /// </summary>
        protected void InlineEditRowAdded(RowData row)
        {
            ListEntryBase newEntry = null;
            if (row != null)
            {
                newEntry = row.Entry;
            }

            var oldHasChanges = InlineEditHasChanges;
            var otherEntry = _List.ServerListTryAdd(newEntry, true);

            InlineEditRowsAdded.Add(otherEntry.Id);
            InlineEditModified(oldHasChanges);
        }
        protected void InlineEditRowInserted(long id, RowData row)
        {
            ListEntryBase newEntry = null;
            if (row != null)
            {
                newEntry = row.Entry;
            }

            var oldHasChanges = InlineEditHasChanges;
            var otherEntry = _List.ServerListTryInsert(id, newEntry, true);

            InlineEditRowsInserted.Add(otherEntry.Id);
            InlineEditModified(oldHasChanges);
        }

        public System.Windows.Input.ICommand InlineEditAcceptCommand { get { return _InlineEditAcceptCommand; } }
        /// <summary>
        /// The commit runs first, so a value still in an open cell editor reaches the row before
        /// the states are collected.
        /// </summary>
        private void InlineEditAcceptCommandExecuteFunction(object o)
        {
            // first commit everything
            CommitChangesAndUpdateBindings(true);
            // Now accept changes
            InlineEditAcceptChanges();
        }
        private bool InlineEditAcceptCommandCanExecuteFunction(object o)
        {
            return InlineEditHasChanges;
        }


        public System.Windows.Input.ICommand InlineEditAbortCommand { get { return _InlineEditAbortCommand; } }
        /// <summary>
        /// Any open edit is cancelled before the rows are rebuilt from their originals.
        /// </summary>
        private void InlineEditAbortCommandExecuteFunction(object o)
        {
            CommitChangesAndUpdateBindings(false);
            InlineEditAbortChanges();
        }
        private bool InlineEditAbortCommandCanExecuteFunction(object o)
        {
            return InlineEditHasChanges;
        }

        /// <summary>
        /// A null argument forces the notification; otherwise both commands are notified only when
        /// the has-changes flag has flipped.
        /// </summary>
        protected virtual void InlineEditModified(bool? oldHasChanges)
        {
            if (oldHasChanges == null || InlineEditHasChanges != oldHasChanges.Value)
            {
                _InlineEditAcceptCommand.ChangeCanExecute();
                _InlineEditAbortCommand.ChangeCanExecute();
            }
        }


        /// <summary>
        /// With commit true, the current cell and then the row edit are committed; with false, the
        /// table's edit is cancelled. Both paths end with RelayCommand.UpdateBindings.
        /// </summary>
        private void CommitChangesAndUpdateBindings(bool commit)
        {
            var table = AdapterTable.WeakTable.Target as Table;
            if (table != null)
            {
                if (commit)
                {
                    // Commit the current change, so the new value is set
                    if (table.CurrentCell != null)
                    {
                        table.CurrentCell.CommitEdit();
                    }
                    table.CommitEdit();
                }
                else
                {
                    // cancel all changes
                    table.CancelEdit();
                }
            }

            RelayCommand.UpdateBindings();
        }

        /// <summary>
        /// Checks, if there are any modifications in the list
        /// </summary>
        public bool InlineEditHasChanges
        {
            // True when any row is not Unmodified or any inline add or insert is still pending.
            // False while detached, after the table has been collected, or before a row collection
            // exists.
            get
            {
                if (AdapterTable == null)
                {
                    return false;
                }

                var table = AdapterTable.WeakTable.Target as Table;
                if (table != null)
                {
                    var items = table.ItemsSource as RowDataCollection;
                    if (items == null)
                    {
                        return false;
                    }

                    if (items.Any(p => p.InlineEditState != RowDataInlineEditState.Unmodified))
                    {
                        return true;
                    }

                    if (InlineEditRowsAdded.Count > 0)
                    {
                        return true;
                    }

                    if (InlineEditRowsInserted.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Performs the save of all operations
        /// </summary>
        public virtual void InlineEditAcceptChanges()
        {
            // Each pending row is replaced by a new RowData built from its current Entry. Modified
            // and Added entries are collected for modify and unlock, and Removed rows contribute
            // their OriginalEntry for removal. The finally sends whatever was collected even if an
            // unknown state throws partway through the loop.
            var oldHasChanges = InlineEditHasChanges;

            // Clear added and removed lists first, why not
            InlineEditRowsAdded.Clear();
            InlineEditRowsInserted.Clear();

            var table = AdapterTable.WeakTable.Target as Table;
            if (table != null)
            {
                var items = (RowDataCollection)table.ItemsSource;
                var toModify = new List<ListEntryBase>();
                var toUnlock = new List<ListEntryBase>();
                var toRemove = new List<ListEntryBase>();

                try
                {
                    for (var i = 0; i < items.Count; i++)
                    {
                        var dataValues = items[i];
                        switch (dataValues.InlineEditState)
                        {
                            case RowDataInlineEditState.Unmodified:
                                // Don't do anything
                                break;
                            case RowDataInlineEditState.Modified:
                            case RowDataInlineEditState.Added:
                                items[i] = GetRowDataFromEntry(dataValues.Entry, ParameterConfig);
                                toUnlock.Add(dataValues.Entry);
                                toModify.Add(dataValues.Entry);
                                break;
                            case RowDataInlineEditState.Removed:
                            case RowDataInlineEditState.AddedAndRemoved:
                                // Don't update, since we are removing it anyway
                                items[i] = GetRowDataFromEntry(dataValues.Entry, ParameterConfig);

                                // Removal uses OriginalEntry, which InlineEditRowDeleted or an
                                // earlier edit saved.
                                toRemove.Add(dataValues.OriginalEntry);
                                break;
                            default:
                                throw new InvalidOperationException(
                                    String.Format("Unknown inline edit state ({0})!", dataValues.InlineEditState));
                        }
                    }
                }
                finally
                {
                    InlineEditAcceptChanges(toModify, toUnlock, toRemove);
                }
            }

            InlineEditModified(oldHasChanges);
        }
        /// <summary>
        /// If inherting.
        /// Will apply all changes to the server (in reality this is done asynchronously)
        /// </summary>
        /// <param name="toModify">List of entries which should be applied.</param>
        /// <param name="toUnlock">List of entries which should be unlocked.</param>
        /// <param name="toRemove">List of entries which should be removed.</param>
        protected virtual void InlineEditAcceptChanges(
            IEnumerable<ListEntryBase> toModify,
            IEnumerable<ListEntryBase> toUnlock,
            IEnumerable<ListEntryBase> toRemove)
        {
            // Check if one of the virtual parts were overriden
            if (InlineEditAcceptChangesToOverridden)
            {
                // Taken when a subclass overrides any of the obsolete per-part methods; they are
                // then called in the order modify, unlock, remove.
                InlineEditAcceptChangesToModify(toModify);
                InlineEditAcceptChangesToUnlock(toUnlock);
                InlineEditAcceptChangesToRemove(toRemove);
            }
            else
            {
                // Otherwise modifications and removals are packed into at most two EntryData items
                // and sent together through InlineEditAcceptAllModifications.
                var entryData = new List<EntryData>();

                if (toModify.Any())
                {
                    entryData.Add(EntryData.CreateModify(toModify.ToArray(), null, false, true));
                }

                if (toRemove.Any())
                {
                    entryData.Add(EntryData.CreateRemove(toRemove));
                }

                InlineEditAcceptAllModifications(entryData);
            }
        }
        /// <summary>
        /// Checks wether all inline-edit operations are overriden or not
        /// </summary>
        private bool InlineEditAcceptChangesToOverridden
        {
            // GetMethod returns the most derived declaration of each protected method, and its
            // DeclaringType differs from the base definition's only when a subclass overrides it.
            // The answer is cached, so reflection runs once per instance. Example: a subclass that
            // overrides only InlineEditAcceptChangesToRemove passes the first two checks unchanged
            // and sets true at the third.
            get
            {
                if (_InlineEditAcceptChangesToOverridden != null)
                {
                    return _InlineEditAcceptChangesToOverridden.Value;
                }

                var best = this.GetType().GetMethod("InlineEditAcceptChangesToModify", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (best.DeclaringType != best.GetBaseDefinition().DeclaringType)
                {
                    _InlineEditAcceptChangesToOverridden = true;
                }

                if (_InlineEditAcceptChangesToOverridden != null)
                {
                    return _InlineEditAcceptChangesToOverridden.Value;
                }


                best = this.GetType().GetMethod("InlineEditAcceptChangesToUnlock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (best.DeclaringType != best.GetBaseDefinition().DeclaringType)
                {
                    _InlineEditAcceptChangesToOverridden = true;
                }

                if (_InlineEditAcceptChangesToOverridden != null)
                {
                    return _InlineEditAcceptChangesToOverridden.Value;
                }


                best = this.GetType().GetMethod("InlineEditAcceptChangesToRemove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (best.DeclaringType != best.GetBaseDefinition().DeclaringType)
                {
                    _InlineEditAcceptChangesToOverridden = true;
                }

                if (_InlineEditAcceptChangesToOverridden == null)
                {
                    _InlineEditAcceptChangesToOverridden = false;
                }

                return _InlineEditAcceptChangesToOverridden.Value;
            }
        }

        /// <summary>
        /// Performs the call if all modifications at one time
        /// </summary>
        /// <param name="toModify"></param>
        protected virtual void InlineEditAcceptAllModifications(IEnumerable<EntryData> toModify)
        {
            // An empty sequence makes no server call; otherwise every EntryData goes out in one
            // ServerListTryMultiple call.
            if (toModify.Any())
            {
                _List.ServerListTryMultiple(toModify);
            }
        }
        /// <summary>
        /// Inline-Edit: Applies the changes by calling the modify-operation
        /// (Virtual)
        /// </summary>
        /// <param name="toModify">The properties, which ought to be modified.</param>
        [Obsolete("Will be removed in a future version. Please use only 'InlineEditAcceptChanges'")]
        protected virtual void InlineEditAcceptChangesToModify(IEnumerable<ListEntryBase> toModify)
        {
            // Sends one modify call per entry.
            if (toModify.Any())
            {
#pragma warning disable 672
                foreach (var modItem in toModify)
                {
                    _List.ServerListTryModify(modItem.Id, modItem);
                }
#pragma warning restore 672
            }
        }

        /// <summary>
        /// Inline-Edit: Unlocks all properties in the list
        /// (Virtual)
        /// </summary>
        /// <param name="toUnlock">Properties, which ought to be unlocked.</param>
        [Obsolete("Will be removed in a future version. Please use only 'InlineEditAcceptChanges'")]
        protected virtual void InlineEditAcceptChangesToUnlock(IEnumerable<ListEntryBase> toUnlock)
        {
            // Unlock those who have been modified
            // There are no other locks
            if (toUnlock.Any())
            {
#pragma warning disable 672
                // Unlocks all given entries in one call by id.
                _List.ServerListUnlock(toUnlock.Select(p => p.Id));
#pragma warning restore 672
            }
        }

        /// <summary>
        /// Inline-Edit: Removes the selected properties from the list
        /// (Virtual)
        /// </summary>
        /// <param name="toRemove">The properties, which ought to be removed.</param>
        [Obsolete("Will be removed in a future version. Please use only 'InlineEditAcceptChanges'")]
        protected virtual void InlineEditAcceptChangesToRemove(IEnumerable<ListEntryBase> toRemove)
        {
            // Finally the items which were removed from the list
            if (toRemove.Any())
            {
#pragma warning disable 672
                // Removes all given entries in one call by id.
                _List.ServerListTryRemoveRange(toRemove.Select(p => p.Id));
#pragma warning restore 672
            }
        }

        /// <summary>
        /// Performs an abort operation
        /// </summary>
        public virtual void InlineEditAbortChanges()
        {
            // The first pass decides the server work from each row's state. Modified and Removed
            // rows unlock their originals. Added and AddedAndRemoved entries already exist on the
            // server because the inline add created them, so they are removed there. The second
            // pass rebuilds Modified and Removed rows from OriginalEntry. The finally sends the
            // unlocks and removals even if the second pass throws.
            var oldHasChanges = InlineEditHasChanges;

            InlineEditRowsAdded.Clear();
            InlineEditRowsInserted.Clear();

            var table = AdapterTable.WeakTable.Target as Table;
            if (table != null)
            {
                var items = (RowDataCollection)table.ItemsSource;

                // Collect modified and removed items to unlock and added items to remove
                var unlock = new List<ListEntryBase>();
                var remove = new List<ListEntryBase>();
                foreach (var item in items)
                {
                    switch (item.InlineEditState)
                    {
                        case RowDataInlineEditState.Modified:
                            unlock.Add(item.OriginalEntry);
                            break;
                        case RowDataInlineEditState.Added:
                        case RowDataInlineEditState.AddedAndRemoved:
                            remove.Add(item.Entry);
                            break;
                        case RowDataInlineEditState.Removed:
                            unlock.Add(item.OriginalEntry);
                            break;
                    }
                }
                try
                {
                    // Now reset all rowData values
                    for (var i = 0; i < items.Count; i++)
                    {
                        var dataValues = items[i];
                        switch (dataValues.InlineEditState)
                        {
                            case RowDataInlineEditState.Unmodified:
                                // do not do anything here
                                break;
                            // Added rows stay in the collection until the server's Remove
                            // notification for them arrives through OnServerRemove.
                            case RowDataInlineEditState.Added:
                                // Already done on unlocking
                                break;
                            case RowDataInlineEditState.AddedAndRemoved:
                                // Already done on unlocking
                                break;
                            case RowDataInlineEditState.Modified:
                                // The row is rebuilt from the saved original, which discards the
                                // local edits.
                                items[i] = GetRowDataFromEntry(dataValues.OriginalEntry, ParameterConfig);
                                break;
                            case RowDataInlineEditState.Removed:
                                items[i] = GetRowDataFromEntry(dataValues.OriginalEntry, ParameterConfig);
                                break;
                            default:
                                throw new InvalidOperationException(
                                    String.Format("Unknown inline edit state ({0})!",
                                                  dataValues.InlineEditState));
                        }
                    }
                }
                finally
                {
                    // Unlock all item which are needs
                    if (unlock.Count > 0)
                    {
                        _List.ServerListUnlock(unlock.Select(p => p.Id));
                    }

                    // Remove added entries
                    if (remove.Count > 0)
                    {
                        _List.ServerListTryRemoveRange(remove.Select(p => p.Id));
                    }
                }
            }

            InlineEditModified(oldHasChanges);
        }
        #endregion
    }
    #endregion
}
