/*
 * Connects a list client to one or more grid tables by building columns and rows from the list's
 * parameter configuration, mirroring server change notifications into each table's row collection
 * and turning user commands into server requests. A static registry pairs each table, held weakly,
 * with its adapter, so one adapter can drive several tables and every server event walks that
 * adapter's live tables. Server data flows from the list client's events through ListChanged into
 * per-change handlers that edit a RowDataCollection, while user actions flow back through the
 * OnUser methods to the client's ServerListTry calls. Localized header and enum texts are fetched
 * on a pool thread through an ordered task queue, cached under a lock, and applied back on the
 * dispatcher thread that created the adapter. AttachToTable must be called before anything is
 * shown, and the table stays disabled until the list reports a parameter configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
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
using MessageBox = MiveTra.Base.UI.Windows.MessageBox;
using GridViewCheckBoxColumn = MiveTra.Base.UI.Controls.GridViewCheckBoxColumn;
using GridViewComboBoxColumn = MiveTra.Base.UI.Controls.GridViewComboBoxColumn;
using GridViewDataColumn = MiveTra.Base.UI.Controls.GridViewDataColumn;
using ListChangedEventArgs = MiveTra.Base.ListBase.Client.ListChangedEventArgs;

namespace MiveTra.Base.ListBase.UI
{
    /// <summary>
    /// This TableAdapter provides the connection between a <see cref="MiveTra.Base.ListBase.Client.IListClient"/> list instance
    /// and the visual <see cref="Table"/> class. The <see cref="Table"/> class could only have a <see cref="RadObservableCollection{RowData}"/>
    /// as its ItemsSource. The <see cref="RadObservableCollection{T}"/> is a List&lt;T> based collection. This means, a serious
    /// amount of initial data can slow down the display of the control, because every index between the initial
    /// number of items and every index after one item is added has to be recalculated. We want to prevent this as well as providing an easy
    /// to use adapter, so that the developer is able to create a <see cref="Table"/> out of the box which is able to display a list of unlimited number of entries with decent performance.
    /// Every entry of list is represented as <see cref="RowData"/>. Other adapters for the <see cref="Table"/> control could show the data in another data structure than
    /// a collection. But this list also exceeds this structure, that is why we just provide a <see cref="RadObservableCollection{RowData}"/> directly
    /// as we do not want to exclude this scenario.
    /// The <see cref="TableAdapter"/> instance will create a wholly configured to display view inside the <see cref="Table"/> control. Additionaly it will use the standard
    /// commands. For example, it connects a standard behavior for the event <see cref="MiveTra.Base.UI.Controls.Table.EditInDialogCommand"/> which is a tricky one.
    /// Every user often interacts with dialogboxes. But working with more than one active person is only possible when they do not share one instance of the data. This means
    /// if person A open a dialog and another person B open the dialog they would interfere each oter. To simplify this multi-active person-scenario, every dialog opened a copy of the list
    /// instance and modifies not the current list. With the OK Button finally the list is modified.
    /// To solve this in a generic way a <see cref="RowData"/> instance wraps a <see cref="ListEntryBase"/> class. This base class provides the method
    /// <see cref="ListEntryBase.Clone"/> which is overriden in derived <see cref="ListEntryBase"/> classes. Especially the <see cref="EditInDialogExecuteFunction"/> uses this method
    /// to create a clone of the entry inside the <see cref="RowData"/> entry.
    /// </summary>
    public class TableAdapter : IWeakEventListener
    {
        #region Sub Types

        /// <summary>
        /// Per-table state kept in the static registry: the adapter that owns the table plus the
        /// header and enum view models created for that table's columns, which the localization
        /// pass later updates in place.
        /// </summary>
        protected class AdapterTableEntry
        {
            #region Fields

            /// <summary>
            /// Filled by CreateHeaderTranslation, one entry per created column;
            /// ApplyHeaderTranslations rewrites their Text so the bound headers change.
            /// </summary>
            private readonly List<HeaderTranslationVm> _HeaderTranslations = new List<HeaderTranslationVm>();
            /// <summary>
            /// Filled by CreateTableColumn for each enum column; ApplyEnumTranslations pushes
            /// localized item texts into these containers.
            /// </summary>
            private readonly List<EnumValueVmContainer> _EnumTranslations = new List<EnumValueVmContainer>();

            /// <summary>
            /// Weak reference to the table. We only want to have a weak reference to the table because otherwise we had to unsubscribe from the table which we can not do. This is because the adapter isn't the only one who has a reference to the underlying table.
            /// </summary>
            public WeakReference WeakTable;

            /// <summary>
            /// The adapter instance associated with the table.
            /// </summary>
            public TableAdapter Adapter;

            #endregion //Fields

            #region Properties

            public List<HeaderTranslationVm> HeaderTranslations { get { return _HeaderTranslations; } }

            public List<EnumValueVmContainer> EnumTranslations { get { return _EnumTranslations; } }

            public object Tag { get; set; }

            #endregion //Properties
        }

        /// <summary>
        /// Registry type for AdapterTables; entries whose weak table reference has died are purged
        /// lazily during lookups instead of on collection of the table.
        /// </summary>
        protected class AdapterTableEntryCollection : List<AdapterTableEntry>
        {
            /// <summary>
            /// Returns true as soon as a live entry refers to the given table; dead entries are
            /// purged only on the not-found path, so a hit leaves them in place.
            /// </summary>
            public bool ContainsAdapter(Table table)
            {
                foreach (AdapterTableEntry entry in this)
                {
                    if (ReferenceEquals(table, entry.WeakTable.Target))
                    {
                        return true;
                    }
                }
                ClearEmptyEntries();
                return false;
            }

            /// <summary>
            /// Walks the shared static AdapterTables list with a manual index, advancing only when
            /// nothing was removed so the element that slides into slot i after RemoveAt is still
            /// checked.
            /// </summary>
            private void ClearEmptyEntries()
            {
                for (int i = 0; i < AdapterTables.Count; )
                {
                    if (!AdapterTables[i].WeakTable.IsAlive)
                    {
                        AdapterTables.RemoveAt(i);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }

            /// <summary>
            /// Purges dead entries first, then returns a snapshot array of this adapter's entries,
            /// so callers can loop over it even if the registry changes during the loop; a returned
            /// entry's table can still die before it is read, which is why callers test Target for
            /// null.
            /// </summary>
            public AdapterTableEntry[] GetTablesFromList(TableAdapter adapter)
            {
                ClearEmptyEntries();
                var result = new List<AdapterTableEntry>();
                foreach (AdapterTableEntry atableEntry in this)
                {
                    if (ReferenceEquals(adapter, atableEntry.Adapter))
                    {
                        result.Add(atableEntry);
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Runs a client call off the UI thread and routes any exception to a caller-supplied
        /// handler instead of letting it surface as an unobserved task fault.
        /// </summary>
        public static class CallAsyncHelper
        {
            /// <summary>
            /// Queues the call onto the context so calls sharing one context run one after another
            /// in the order they were added; all three reference arguments are checked eagerly, arg
            /// itself may be null.
            /// </summary>
            public static void CallClientOrdered<T>(CallOrderedContext context, T arg, Action<T> action, Action<T, Exception> exceptionAction)
                where T : class
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                if (action == null)
                    throw new ArgumentNullException("action");
                if (exceptionAction == null)
                    throw new ArgumentNullException("exceptionAction");
                // The lambda captures arg and both delegates; nothing runs here, the call only
                // returns after the task is chained.
                context.AddTask(() => CallInternal(arg, action, exceptionAction));
            }

            /// <summary>
            /// Shared body for both helpers; the action's exception goes to exceptionAction, but an
            /// exception thrown by exceptionAction itself is not caught here and ends up in the
            /// running task.
            /// </summary>
            private static void CallInternal<T>(T arg, Action<T> action, Action<T, Exception> exceptionAction)
                where T : class
            {
                try
                {
                    action(arg);
                }
                catch (Exception exp)
                {
                    exceptionAction(arg, exp);
                }
            }

            /// <summary>
            /// Unordered variant: each call gets its own task, so two calls made back to back can
            /// run concurrently and finish in any order.
            /// </summary>
            public static void CallClientAsync<T>(T arg, Action<T> action, Action<T, Exception> exceptionAction)
                where T : class
            {
                if (action == null)
                    throw new ArgumentNullException("action");
                if (exceptionAction == null)
                    throw new ArgumentNullException("exceptionAction");
                Task.Factory.StartNew(() => CallInternal(arg, action, exceptionAction));
            }
        }

        /// <summary>
        /// Serial task queue: every added action becomes a continuation of the previous one, so
        /// actions run one at a time in insertion order on pool threads, with a pending counter, an
        /// overflow event and a Clear that skips whatever is still queued.
        /// </summary>
        public class CallOrderedContext : IDisposable
        {
            #region Fields

            private readonly object _Sync = new object();
            /// <summary>
            /// Threshold for QueueOverflowed; with the default int.MaxValue the pending count can
            /// never exceed it, so the event is never raised.
            /// </summary>
            private readonly int _MaxElements = int.MaxValue;
            /// <summary>
            /// Set only while Clear waits; queued continuations still run, but skip their action
            /// and only decrement the counter.
            /// </summary>
            private bool _BreakAll;
            /// <summary>
            /// Tail of the continuation chain; null after Dispose, which makes AddTask drop new
            /// work silently.
            /// </summary>
            private Task _CurrentTask;

            #endregion //Fields

            #region Ctors

            public CallOrderedContext()
            {
                // Starts the chain with an empty completed-soon task so AddTask always has
                // something to continue from.
                _CurrentTask = Task.Factory.StartNew(() => { });
            }

            /// <summary>
            /// Chains to the parameterless constructor first, so the initial task exists before the
            /// threshold is stored.
            /// </summary>
            public CallOrderedContext(int maxElements)
                : this()
            {
                _MaxElements = maxElements;
            }

            #endregion //Ctors

            #region Methods

            /// <summary>
            /// Appends the action under _Sync so the tail swap and counter increment are atomic
            /// with respect to other AddTask, Clear and Dispose calls; the overflow check runs
            /// outside the lock.
            /// </summary>
            internal void AddTask(Action action)
            {
                int fac;
                lock (_Sync)
                {
                    // After Dispose the tail is null and the action is dropped without an error or
                    // a count change.
                    if (_CurrentTask == null)
                        return;
                    // ContinueWith on the current tail means this action starts only after every
                    // previously added action has finished, whether it succeeded or faulted.
                    _CurrentTask = _CurrentTask.ContinueWith(t =>
                    {
                        // Disposes the predecessor task, which has completed by the time its
                        // continuation runs, so the chain does not keep finished tasks alive.
                        t.Dispose();
                        t = null;
                        try
                        {
                            // _BreakAll is read without the lock; during Clear it is true, so
                            // actions still waiting in the chain are skipped rather than run.
                            if (!_BreakAll)
                                action();
                        }
                        finally
                        {
                            // Count is decremented on a pool thread outside _Sync, so both sides
                            // change it atomically.
                            Interlocked.Decrement(ref _Count);
                        }
                    });
                    // fac is the number of tasks pending before this one. Example with maxElements
                    // 3: when four tasks are still pending and a fifth is added, fac is 4, 4 > 3
                    // holds, and QueueOverflowed fires; the fifth task is queued anyway.
                    fac = Interlocked.Increment(ref _Count) - 1;
                }
                // The overflow event is raised on the caller's thread after the lock is released,
                // so handlers may call back into the context.
                if (fac > _MaxElements)
                    OnQueueOverflowed();
            }

            /// <summary>
            /// Number of queued actions that have not finished yet, including skipped ones until
            /// their continuation runs.
            /// </summary>
            public int Count { get { return _Count; } set { _Count = value; } }

            private int _Count;

            /// <summary>
            /// Discards pending work: with _BreakAll set it blocks until the whole current chain
            /// has drained, and because _Sync is held the whole time, concurrent AddTask calls wait
            /// until the flag is reset.
            /// </summary>
            public void Clear()
            {
                lock (_Sync)
                {
                    _BreakAll = true;
                    try
                    {
                        // Waiting inside the lock cannot stall the continuations, since they never
                        // take _Sync; an action already running when Clear starts completes
                        // normally.
                        _CurrentTask.Wait();
                    }
                    finally
                    {
                        // Reset in finally so a faulted tail task, which makes Wait throw, still
                        // leaves the context usable for later AddTask calls.
                        _BreakAll = false;
                    }
                }
            }

            public event EventHandler QueueOverflowed;

            private void OnQueueOverflowed()
            {
                if (QueueOverflowed != null)
                    QueueOverflowed(this, EventArgs.Empty);
            }

            #endregion //Methods

            #region IDisposable

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Detaches the tail under the lock, then waits outside it so the remaining queued
            /// actions run to completion before the last task is disposed.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Task ct;
                    lock (_Sync)
                    {
                        ct = _CurrentTask;
                        _CurrentTask = null;
                    }
                    if (ct != null)
                    {
                        ct.Wait();
                        ct.Dispose();
                    }
                }
            }

            #endregion //IDisposable
        }

        /// <summary>
        /// View model bound to a column header; it starts with the parameter name and later
        /// receives the localized text looked up by its key.
        /// </summary>
        protected class HeaderTranslationVm : NotifyPropertyChangedBase
        {
            #region Ctors

            /// <summary>
            /// Key and initial text come from the parameter configuration; the key is what
            /// ApplyHeaderTranslations matches against, ordinal and case-sensitive.
            /// </summary>
            public HeaderTranslationVm(ParameterViewConfig config)
            {
                _Key = config.ParameterConfig.HeaderTranslationKey;
                _Text = config.ParameterConfig.Name;
            }

            #endregion

            #region Fields

            private string _Key, _Text;

            #endregion

            #region Properties

            public string Key { get { return _Key; } }

            public string Text
            {
                get { return _Text; }
                // Raising PropertyChanged is what makes the header binding created in
                // CreateHeaderTranslation refresh on screen.
                internal set { _Text = value; RaisePropertyChanged(() => Text); }
            }

            #endregion
        }
        /// <summary>
        /// Holds the selectable values of one enum parameter as view models so a combo box column
        /// can show localized texts while the cell keeps storing the raw value.
        /// </summary>
        public class EnumValueVmContainer
        {
            #region Sub Types

            /// <summary>
            /// Bridges raw cell values and EnumValueVm items in the combo column binding; it reads
            /// the parent's live Items collection on each call.
            /// </summary>
            public class EnumValueVmConverter : IValueConverter
            {
                #region Fields

                private readonly EnumValueVmContainer _Parent;

                #endregion

                #region Ctors

                public EnumValueVmConverter(EnumValueVmContainer parent)
                {
                    _Parent = parent;
                }

                #endregion

                #region IValueConverter

                /// <summary>
                /// Linear search using object.Equals, so boxed values compare by value; the first
                /// matching item is returned.
                /// </summary>
                public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
                {
                    foreach (EnumValueVm item in _Parent.Items)
                    {
                        if (Equals(item.Value, value))
                        {
                            return item;
                        }
                    }
                    // A value not among the configured selection values passes through unchanged
                    // rather than failing the binding.
                    return value;
                }

                /// <summary>
                /// Unwraps a selected item back to its raw value; anything else, including null, is
                /// handed back as it came.
                /// </summary>
                public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
                {
                    EnumValueVm vm = value as EnumValueVm;
                    if (vm != null)
                        return vm.Value;
                    return value;
                }

                #endregion
            }

            /// <summary>
            /// One selectable enum value plus its display text; Value never changes, Text is
            /// replaced when localization arrives.
            /// </summary>
            public class EnumValueVm : NotifyPropertyChangedBase
            {
                #region Ctors

                public EnumValueVm(object value)
                {
                    _Value = value;
                    // Default text before localization: the value's ToString, or the literal
                    // "(null)" for a null selection value.
                    Text = value == null ? "(null)" : value.ToString();
                }

                #endregion

                #region Fields

                private readonly object _Value;
                private string _Text;

                #endregion

                #region Properties

                public object Value { get { return _Value; } }

                public string Text
                {
                    get { return _Text; }
                    internal set { _Text = value; RaisePropertyChanged(() => Text); }
                }

                #endregion
            }

            #endregion

            #region Fields

            private readonly ParameterEnumConfig _Config;
            private readonly ObservableCollection<EnumValueVm> _Items;

            #endregion

            #region Ctors

            /// <summary>
            /// Builds one item per entry of SelectionValues in their order; the items collection is
            /// created once and later only has its texts changed.
            /// </summary>
            public EnumValueVmContainer(ParameterEnumConfig enumConfig)
            {
                _Config = enumConfig;
                ParameterName = enumConfig.Name;
                // Cast<object> boxes each selection value so items of any enum or value type share
                // one collection type.
                _Items = new ObservableCollection<EnumValueVm>(enumConfig.SelectionValues.Cast<object>().Select(p => new EnumValueVm(p)));
            }

            #endregion

            #region Methods

            /// <summary>
            /// For each item the configuration resolves the matching localized entry; items without
            /// one keep their current text, which may be an earlier translation or the ToString
            /// default.
            /// </summary>
            public void ApplyTexts(LocalizedEnumInfo localizedEnumInfo)
            {
                foreach (EnumValueVm item in _Items)
                {
                    LocalizedEnumInfoEntry einfo = _Config.GetLocalizedEntryFormValue(localizedEnumInfo, item.Value);
                    if (einfo != null)
                    {
                        item.Text = einfo.LocalizedText;
                    }
                }
            }

            /// <summary>
            /// Virtual so a derived container can supply a different converter; CreateTableColumn
            /// attaches the result to the column's member binding.
            /// </summary>
            public virtual IValueConverter CreateConverter()
            {
                return new EnumValueVmConverter(this);
            }

            #endregion

            #region Properties

            public string ParameterName { get; private set; }

            public ObservableCollection<EnumValueVm> Items
            {
                get { return _Items; }
            }

            #endregion
        }

        #endregion //Sub Types

        #region Fields

        /// <summary>
        /// Static, so the registry is shared by every adapter instance in the process; entries are
        /// added in AddTable and removed in RemoveTable or when their weak table is found dead.
        /// </summary>
        protected static readonly AdapterTableEntryCollection AdapterTables = new AdapterTableEntryCollection();
        /// <summary>
        /// Captured in the constructor; localization results computed on pool threads are posted
        /// back through it so UI objects are changed on that thread.
        /// </summary>
        protected Dispatcher Dispatcher;

        protected ILogger Logger;
        protected string ViewName;

        private IListClient _List;
        protected ParameterViewConfig[] ParameterConfig;

        #endregion //Fields

        #region Ctors

        public TableAdapter(IListClient list, string viewName = null)
        {
            Logger = LogManager.GetLogger(GetType());
            // Set here explicitly because the DefaultValue attribute on the property only
            // describes the default and does not assign it.
            SupportInlineEdit = true;
            _List = list;
            // Ties the adapter to the thread that constructs it, so the adapter is expected to be
            // created on the UI thread of its tables.
            Dispatcher = Dispatcher.CurrentDispatcher;
            // The listener is registered through a weak event manager, so the language manager
            // does not keep the adapter alive; with no manager on this thread, culture changes are
            // never observed.
            ILanguageManager mgr = UIAdjustments.CurrentThreadLanguageManager;
            if (mgr != null)
            {
                LanguageManagerCultureChangedEventManager.AddListener(mgr, this);
            }
            ViewName = viewName;
        }

        #endregion //Ctors

        /// <summary>
        /// Guards the pair _LocalizedObjects and _ActualCulture so ApplyLocalization reads a
        /// matching snapshot while a pool thread writes them.
        /// </summary>
        private object _LocalizedSync = new object();
        /// <summary>
        /// Serializes LocalizeObjects calls so a later culture request always finishes after an
        /// earlier one and its result is the one left in the cache.
        /// </summary>
        private readonly CallOrderedContext _CallOrderedContextGetLocalizedText = new CallOrderedContext();

        #region Properties

        /// <summary>
        /// The to adapted list from the server
        /// </summary>
        protected IListClient List
        {
            get { return _List; }
            set
            {
                IListClient oldValue = _List;
                _List = value;
                // Nothing happens when the same instance is assigned again, so re-setting the
                // current list does not rebuild any table.
                if (!ReferenceEquals(oldValue, _List))
                {
                    // Handlers come off the old list first, also when none of its tables is alive.
                    if (oldValue != null)
                    {
                        oldValue.ListConnectedChanged -= ListConnectedChanged;
                        oldValue.ListChanged -= ListChanged;
                    }
                    // List has changed
                    AdapterTableEntry[] ates = AdapterTables.GetTablesFromList(this);
                    foreach (AdapterTableEntry ate in ates)
                    {
                        var table = ate.WeakTable.Target as Table;
                        if (table != null)
                        {
                            AttachToTableInternal(ate, table);
                        }
                    }
                }
            }
        }

        private CultureInfo _ActualCulture;

        private LocalizedObjectBase[] _LocalizedObjects;
        #endregion //Properties

        #region IWeakEventListener

        /// <summary>
        /// Triggered by the language manager when the UI culture changes; the new culture is read
        /// from the thread that receives the event.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(LanguageManagerCultureChangedEventManager))
            {
                StartQueryLocalizedText(Thread.CurrentThread.CurrentUICulture);
            }
            // Returns true for any manager type, so unrelated events are accepted and ignored.
            return true;
        }


        /// <summary>
        /// Starts an asynchronous fetch of localized texts for the given culture and, once it
        /// returns, applies them to the tables on the dispatcher thread.
        /// </summary>
        private void StartQueryLocalizedText(CultureInfo culture)
        {
            // Skips the fetch when the cached result is already for this culture, compared by name
            // case-insensitively, e.g. "de-DE" and "de-de" count as the same.
            if (_ActualCulture != null && string.Equals(_ActualCulture.Name, culture.Name, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // The request objects are collected on the calling thread from the list's parameter
            // configurations; with no list or configuration the request is empty but is still
            // sent.
            List<LocalizedObjectBase> localizedObjects = new List<LocalizedObjectBase>();
            FillLocalizationObjects(_List, localizedObjects);
            CallAsyncHelper.CallClientOrdered(
                _CallOrderedContextGetLocalizedText,
                this,
                p =>
                {
                    // Runs on a pool thread through the ordered context, so the server round trip
                    // does not block the UI.
                    IEnumerable<LocalizedObjectBase> result = _List.LocalizeObjects(localizedObjects, culture);
                    lock (_LocalizedSync)
                    {
                        // Result and culture are stored together under the lock so readers never
                        // see the texts of one culture paired with another culture's name.
                        _LocalizedObjects = result.ToArray();
                        _ActualCulture = culture;
                    }
                    // Posted with a null table, so ApplyLocalization updates every live table in
                    // the registry once the dispatcher gets to it.
                    Dispatcher.BeginInvoke(new Action<CultureInfo, Table>((c, t) => ApplyLocalization(c, t)), culture, null);
                },
                (p, exp) => p.Logger.Error("Error during LocalizeObjects", exp));
        }

        /// <summary>
        /// Override hook for contributing further objects to localize; each parameter configuration
        /// adds its own header and enum requests.
        /// </summary>
        protected virtual void FillLocalizationObjects(IListClient list, List<LocalizedObjectBase> localizedObjects)
        {
            if (localizedObjects == null)
                return;
            if (list == null)
                return;
            if (list.ParameterConfig == null)
                return;
            foreach (ParameterConfigBase pconfig in list.ParameterConfig)
            {
                pconfig.FillLocalizationObjects(localizedObjects);
            }

        }

        /// <summary>
        /// Applies cached localized texts to the given table, or to every live registered table
        /// when table is null; returns false when nothing is cached yet or the cache holds another
        /// culture, which the caller uses to start a new fetch.
        /// </summary>
        private bool ApplyLocalization(CultureInfo culture, Table table = null)
        {
            LocalizedObjectBase[] lobjects = null;
            CultureInfo actualCulture = null;
            lock (_LocalizedSync)
            {
                lobjects = _LocalizedObjects;
                actualCulture = _ActualCulture;
            }
            if (actualCulture == null || lobjects == null)
            {
                return false;
            }
            // A null culture skips this check and applies whatever is cached; otherwise a mismatch
            // means a fetch for a different culture has replaced the cache in the meantime.
            if (culture != null && !string.Equals(actualCulture.Name, culture.Name, StringComparison.OrdinalIgnoreCase))
            {
                // Have updated again
                return false;
            }
            // Iterates the static registry, which also holds entries of other adapters; with table
            // null each of their live tables receives this adapter's texts too.
            foreach (AdapterTableEntry ate in AdapterTables)
            {
                var tableInstance = ate.WeakTable.Target as Table;
                if (tableInstance != null)
                {
                    if (table == null || ReferenceEquals(tableInstance, table))
                    {
                        ApplyHeaderTranslations(ate.HeaderTranslations, lobjects);
                        ApplyEnumTranslations(ate.EnumTranslations, lobjects);
                        ApplyOtherTranslations(tableInstance, lobjects);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Matches each header view model by key against the LocalizedHeader objects, ordinal and
        /// case-sensitive; headers with no match keep their current text.
        /// </summary>
        protected virtual void ApplyHeaderTranslations(IEnumerable<HeaderTranslationVm> headerTranslationVms, LocalizedObjectBase[] localizedObjects)
        {
            foreach (HeaderTranslationVm vm in headerTranslationVms)
            {
                IEnumerable<LocalizedHeader> rowBinding = localizedObjects.Select(p => p as LocalizedHeader).Where(p => p != null);
                LocalizedHeader headerBinding = rowBinding.FirstOrDefault(p => string.Equals(p.HeaderKey, vm.Key, StringComparison.Ordinal));
                if (headerBinding != null)
                {
                    // A header found without a translation shows its key instead of the parameter
                    // name it started with.
                    if (headerBinding.LocalizedText == null)
                    {
                        vm.Text = headerBinding.HeaderKey;
                    }
                    else
                    {
                        vm.Text = headerBinding.LocalizedText;
                    }
                }
            }
        }

        /// <summary>
        /// Filters the localized objects down to enum infos once, then matches each container by
        /// parameter name, ordinal and case-sensitive; unmatched containers keep their texts.
        /// </summary>
        protected virtual void ApplyEnumTranslations(List<EnumValueVmContainer> enumTranslations, LocalizedObjectBase[] localizedObjects)
        {
            LocalizedEnumInfo[] particularObjects = localizedObjects.Select(p => p as LocalizedEnumInfo).Where(p => p != null).ToArray();
            foreach (EnumValueVmContainer vmContainer in enumTranslations)
            {
                LocalizedEnumInfo enumInfo = particularObjects.FirstOrDefault(p => string.Equals(p.ParameterName, vmContainer.ParameterName, StringComparison.Ordinal));
                if (enumInfo != null)
                {
                    vmContainer.ApplyTexts(enumInfo);
                }
            }
        }

        /// <summary>
        /// Empty hook for derived adapters that localize more of the table than headers and enum
        /// values.
        /// </summary>
        protected virtual void ApplyOtherTranslations(Table table, LocalizedObjectBase[] localizedObjects)
        {
        }

        #endregion //IWeakEventListener

        #region Methods

        /// <summary>
        /// Registers the table with the given adapter after removing any earlier registration, so
        /// each table belongs to at most one adapter and the earlier one is detached first.
        /// </summary>
        private static AdapterTableEntry AddTable(Table table, TableAdapter adapter)
        {
            RemoveTable(table);
            var entry = new AdapterTableEntry { Adapter = adapter, WeakTable = new WeakReference(table) };
            AdapterTables.Add(entry);
            return entry;
        }

        /// <summary>
        /// Removes every entry for the table, calling each owning adapter's detach logic while the
        /// entry is still in the registry; that logic excludes the entry itself when looking for
        /// other live tables.
        /// </summary>
        private static void RemoveTable(Table table)
        {
            for (int i = 0; i < AdapterTables.Count; )
            {
                if (ReferenceEquals(AdapterTables[i].WeakTable.Target, table))
                {
                    AdapterTableEntry entry = AdapterTables[i];
                    entry.Adapter.DetachFromTableInternal(entry, table);
                    AdapterTables.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Registers the table and then configures it; if the list already has a configuration the
        /// table is filled at once, otherwise it is disabled until ListConnectedChanged supplies
        /// one.
        /// </summary>
        public void AttachToTable(Table table)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            AdapterTableEntry ate = AddTable(table, this);
            AttachToTableInternal(ate, table);
        }

        /// <summary>
        /// Unregisters the table; the list's event handlers stay subscribed while another live
        /// table still uses this adapter.
        /// </summary>
        public void DetachTable(Table table)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            RemoveTable(table);
        }

        /// <summary>
        /// Subscribes to the list and, when a parameter configuration is available, builds the
        /// table; with no list the table is registered but left untouched.
        /// </summary>
        protected virtual void AttachToTableInternal(AdapterTableEntry ate, Table table)
        {
            IListClient list = List;
            if (list == null)
                return;
            // Handlers are removed before they are added, so the adapter is subscribed once no
            // matter how many tables it is attached to; ListChanged updates all of them.
            list.ListConnectedChanged -= ListConnectedChanged;
            // The -= before += keeps a single subscription even when several tables attach or the
            // same table attaches twice, since removing an absent handler does nothing.
            list.ListConnectedChanged += ListConnectedChanged;
            list.ListChanged -= ListChanged;
            list.ListChanged += ListChanged;
            // A null configuration means the list has not connected yet; the table is disabled and
            // waits for ListConnectedChanged.
            IEnumerable<ParameterConfigBase> config = list.ParameterConfig;
            if (config != null)
            {
                ApplyConfigToTable(ate, table, list);
                return;
            }
            table.IsEnabled = false;
        }

        /// <summary>
        /// Unsubscribes from the list only when the detached entry was the last live table of this
        /// adapter.
        /// </summary>
        protected virtual void DetachFromTableInternal(AdapterTableEntry ate, Table table)
        {
            IListClient list = List;
            if (list == null)
                return;
            // Any other live entry owned by this adapter ends the method early, leaving its
            // subscriptions intact.
            foreach (AdapterTableEntry other in AdapterTables)
            {
                // Another live table still uses this adapter, so its handlers stay.
                if (!ReferenceEquals(other, ate) && ReferenceEquals(other.Adapter, this) && other.WeakTable.IsAlive)
                    return;
            }
            list.ListConnectedChanged -= ListConnectedChanged;
            list.ListChanged -= ListChanged;
        }

        /// <summary>
        /// Fans one server change out to every live table of this adapter; an exception in one
        /// table is logged and the loop continues with the next table.
        /// </summary>
        private void ListChanged(object sender, ListChangedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("List Changed: {0}", List.Name);
            }
            // The configuration is copied into an array once per event and reused for every table.
            IEnumerable<ParameterConfigBase> config = List.ParameterConfig.ToArray();
            foreach (AdapterTableEntry ate in AdapterTables.GetTablesFromList(this))
            {
                var table = ate.WeakTable.Target as Table;
                if (table != null)
                {
                    try
                    {
                        ListChangedInternal(table, e.Data, config);
                    }
                    catch (Exception exp)
                    {
                        Logger.Error("ListChangedInternal exception", exp);
                    }
                }
            }
        }

        /// <summary>
        /// Translates one change notification into edits of the table's row collection; tables
        /// whose ItemsSource is not a RowDataCollection, such as ones never configured, are
        /// skipped.
        /// </summary>
        private void ListChangedInternal(Table table, EntryData data, IEnumerable<ParameterConfigBase> config)
        {
            var items = table.ItemsSource as RowDataCollection;
            if (items == null)
                return;
            var entryData = (EntryData<ListEntryBase>)data;
            switch (entryData.ChangeType)
            {
                case EntryDataChangeType.Clear:
                    OnServerClear(items);
                    return;
                case EntryDataChangeType.Sync:
                    OnServerSync(items, entryData.Entries);
                    return;
                case EntryDataChangeType.Add:
                    OnServerAdd(items, entryData.Entries);
                    return;
                case EntryDataChangeType.Insert:
                    // Id.Value is the id of the existing row the new entries go in front of; a
                    // null Id throws here, which ListChanged catches and logs.
                    OnServerInsert(items, entryData.Entries, entryData.Id.Value);
                    return;
                case EntryDataChangeType.Remove:
                    // Remove carries only ids, not entries, unlike the other change types that
                    // carry entries.
                    OnServerRemove(items, entryData.Ids);
                    return;
                case EntryDataChangeType.Modify:
                    OnServerModify(items, entryData.Entries);
                    return;
                // An unknown change type throws; ListChanged logs it and continues with the next
                // table.
                default:
                    throw new InvalidOperationException("Unknown Entry.ChangeType!");
            }
        }

        /// <summary>
        /// Rebuilds every live table of this adapter when the list becomes connected with a
        /// configuration, and disables them otherwise; rows and columns of a disabled table are
        /// left as they were.
        /// </summary>
        private void ListConnectedChanged(object sender, ListConnectedEventArgs e)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("List Connected Changed: {0}, {1}", e.List.Name, e.IsConnected);
            }
            IEnumerable<ParameterConfigBase> config = e.List.ParameterConfig;
            // Both conditions are needed: a connected list without configuration is treated like a
            // disconnected one.
            if (e.IsConnected && config != null)
            {
                // config is ready to use - we have a connected server
                foreach (AdapterTableEntry ate in AdapterTables.GetTablesFromList(this))
                {
                    var table = ate.WeakTable.Target as Table;
                    if (table != null)
                    {
                        ApplyConfigToTable(ate, table, e.List);
                    }
                }
            }
            else
            {
                // no connected server anymore or we are not ready yeat - show a dead table
                foreach (AdapterTableEntry ate in AdapterTables.GetTablesFromList(this))
                {
                    var table = ate.WeakTable.Target as Table;
                    if (table != null)
                    {
                        table.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fully rebuilds one table: resolves view parameters, resets columns and settings,
        /// installs commands, loads all current server rows into a new collection, creates columns,
        /// enables the table and applies or fetches localized texts.
        /// </summary>
        protected virtual void ApplyConfigToTable(AdapterTableEntry ate, Table table, IListClient list)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            if (list == null)
                throw new ArgumentNullException("list");

            // Stored on the adapter, not per table, so a rebuild of any table replaces the
            // parameters that OnServerSync, the other change handlers and CreateTableColumns read
            // for all of this adapter's tables.
            ParameterConfig = GetParametersForView(list, ViewName);

            table.AutoGenerateColumns = false;

            // Clear all columns
            table.ClearColumns();
            table.IsSynchronizedWithCurrentItem = true;
            table.CanUserSortColumns = false;
            table.CanUserGroupRows = false;

            ApplyCommandsToTable(table, list, ParameterConfig);
            ApplySettingsToTable(table);

            // Create from IListClient.ParameterConfig a RowData object
            var itemsSource = new RowDataCollection();
            table.ItemsSource = itemsSource;
            // Rows are loaded into a fresh RowDataCollection before columns are added; the server
            // list is cast to ListEntryBase, so every entry must derive from it.
            OnServerSync(itemsSource, list.ServerList.Cast<ListEntryBase>());

            // Create from IListClient.ParameterConfig a TableColumns object
            IEnumerable<GridViewColumn> columns = CreateTableColumns(ate);
            // Columns are created after ParameterConfig is set; each one binds to the cell at its
            // own position in the row.
            table.Columns.AddRange(columns);

            // Enable editable after the list is loaded to prevent empty rows
            table.IsEnabled = true;

            // Uses cached texts when they match the current UI culture; otherwise a fetch starts
            // and the texts arrive later through the dispatcher.
            CultureInfo actualCulture = Thread.CurrentThread.CurrentUICulture;
            if (!ApplyLocalization(actualCulture, table))
            {
                StartQueryLocalizedText(actualCulture);
            }
        }

        /// <summary>
        /// Chooses which parameters become columns and in what order. With viewName null, or a list
        /// without views, every parameter is used in configuration order. Example: views A and B,
        /// viewName "b" picks B case-insensitively, and an unknown name falls back to A, the first
        /// view.
        /// </summary>
        protected virtual ParameterViewConfig[] GetParametersForView(IListClient list, string viewName)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            if (viewName == null)
            {
                return list.ParameterConfig.Select(p => new ParameterViewConfig(p)).ToArray();
            }
            // A null or empty view list gives the same result as a null view name.
            if ((list.Views == null) || !list.Views.Any())
            {
                return list.ParameterConfig.Select(p => new ParameterViewConfig(p)).ToArray();
            }
            else
            {
                ViewConfig viewConfig = list.Views.FirstOrDefault(p => string.Equals(p.Name, viewName, StringComparison.OrdinalIgnoreCase));
                if (viewConfig == null)
                {
                    // First throws if Views is empty, but the check above has already ruled that
                    // out.
                    viewConfig = list.Views.First();
                }

                List<ParameterViewConfig> lst = new List<ParameterViewConfig>();
                foreach (ViewConfigParameter viewConfigParameter in viewConfig.Parameters)
                {
                    // View parameters are matched to configurations by name, case-insensitively; a
                    // view parameter naming no known configuration is skipped, so the view's order
                    // is kept minus the unknown names.
                    ParameterConfigBase config = list.ParameterConfig.FirstOrDefault(p => string.Equals(p.Name, viewConfigParameter.ParameterName, StringComparison.OrdinalIgnoreCase));
                    if (config != null)
                    {
                        lst.Add(new ParameterViewConfig(config, viewConfigParameter));
                    }
                }

                return lst.ToArray();
            }
        }

        /// <summary>
        /// Installs new command instances for every rebuild, each pairing an execute method with
        /// its can-execute method so derived adapters can override either half.
        /// </summary>
        protected virtual void ApplyCommandsToTable(Table table, IListClient list, IEnumerable<ParameterViewConfig> config)
        {
            table.NewItemCommand = new RelayCommand(AddItemExecuteFunction, AddItemCanExecuteFunction);
            table.NewItemAboveCommand = new RelayCommand(AddItemAboveExecuteFunction, AddItemAboveCanExecuteFunction);
            table.CopyItemCommand = new RelayCommand(CopyItemExecuteFunction, CopyItemCanExecuteFunction);
            table.CutItemCommand = new RelayCommand(CutItemExecuteFunction, CutItemCanExecuteFunction);
            // The copy, cut and paste can-execute methods below return false, so these four
            // commands stay disabled unless a derived adapter overrides them.
            table.PasteItemCommand = new RelayCommand(PasteItemExecuteFunction, PasteItemCanExecuteFunction);
            table.PasteItemAboveCommand = new RelayCommand(PasteItemAboveExecuteFunction, PasteItemAboveCanExecuteFunction);
            table.DeleteItemCommand = new RelayCommand(DeleteItemExecuteFunction, DeleteItemCanExecuteFunction);
            table.EditInDialogCommand = new RelayCommand(EditInDialogExecuteFunction, EditInDialogCanExecuteFunction);
        }

        protected virtual void ApplySettingsToTable(Table table)
        {
            table.CanUserDeleteRows = true;
            table.CanUserInsertRows = true;
            table.CanUserEditInDialog = true;
            table.IsContextMenuColumnVisible = true;
        }

        /// <summary>
        /// Edits the selected row in a modal dialog on a copy of its entry, so the grid and other
        /// users are untouched until OK; on OK the copy and the original entry go to the server as
        /// one modify request.
        /// </summary>
        protected virtual void EditInDialogExecuteFunction(object obj)
        {
            TableEditRowData tdata = obj as TableEditRowData;
            if (tdata != null)
            {
                RowData row = tdata.SelectedItem as RowData;
                if (row != null)
                {
                    // In AllowEdit locking mode a server lock is taken first; when it cannot be
                    // taken the user has already seen the message and nothing is opened.
                    if (_List.LockingMode == ServerLockingMode.AllowEdit && (!AquireLock(row)))
                    {
                        return;
                    }
                    try
                    {
                        // The clone is what the dialog edits; the row in the grid keeps the
                        // original entry until the server reports the change.
                        var clone = (ListEntryBase) row.Entry.Clone();
                        var cloneData = row.CloneWithNewEntry(clone);
                        // Keeps cell edits in the dialog from being sent to the server one by one;
                        // the whole result is sent once after OK.
                        cloneData.InformServerOnModify = false;

                        // The dialog works on the edit data object, so its selected item is
                        // swapped for the cloned row before the dialog is created.
                        tdata.SelectedItem = cloneData;
                        var dialog = new TableEditRowDialog(tdata)
                                         {
                                             ShowInTaskbar = false,
                                             Owner = UIAdjustments.ActiveWindow
                                         };

                        bool? res = dialog.ShowDialog();
                        // Only an explicit true counts as OK; Cancel or closing the window returns
                        // false and discards the clone.
                        if (res == true)
                        {
                            var entry = tdata.SelectedItem as RowData;
                            if (entry != null)
                                OnUserEdit(entry.Entry, row.Entry);
                        }
                    }
                    finally
                    {
                        // Released in finally, so the lock is freed after OK, Cancel or an
                        // exception while cloning or showing the dialog.
                        if (_List.LockingMode == ServerLockingMode.AllowEdit)
                        {
                            ReleaseLock(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server for a lock on the entry; on refusal the row information lines are shown
        /// joined by newlines in an error box and false is returned.
        /// </summary>
        protected virtual bool AquireLock(RowData rowData)
        {
            if (rowData == null)
                throw new ArgumentNullException("rowData");
            TryLockResult result = _List.ServerListTryLock(rowData.Entry);
            if (!result.Success)
            {
                // Shown modally over the active window, so the edit command blocks until the user
                // dismisses it.
                MessageBox.Show(UIAdjustments.ActiveWindow, string.Join(Environment.NewLine, result.RowInformation), Resources.Fehler);
                return false;
            }
            return true;
        }

        protected virtual void ReleaseLock(RowData rowData)
        {
            _List.ServerListUnlock(rowData.Entry);
        }

        protected virtual bool EditInDialogCanExecuteFunction(object arg)
        {
            return true;
        }

        /// <summary>
        /// With a row argument, requests a new entry directly below it by inserting in front of the
        /// next server entry, or appending when the row is last; without a row argument it always
        /// appends. Example: server ids 5, 7, 9 and row 7 gives OnUserInsert(9).
        /// </summary>
        protected virtual void AddItemExecuteFunction(object o)
        {
            RowData orw = o as RowData;
            if (orw != null)
            {
                ListEntryBase[] list = _List.ServerList.Cast<ListEntryBase>().ToArray();
                for (int i = 0; i < list.Length; ++i)
                {
                    // Rows are matched by Id against a snapshot of the server list, not against
                    // the grid; when no id matches nothing is requested.
                    if (list[i].Id == orw.Id)
                    {
                        // Found - make an insert above!
                        if (i + 1 >= list.Length)
                        {
                            // There is none below mine - do a simple add
                            OnUserAdd();
                            return;
                        }
                        else
                        {
                            // Inserting in front of the following entry places the new one right
                            // under the selected row, as OnServerInsert puts new entries at the
                            // index of the given id.
                            OnUserInsert(list[i + 1].Id, null);
                            return;
                        }
                    }
                }
            }
            else
            {
                OnUserAdd();
            }
        }

        protected virtual bool AddItemCanExecuteFunction(object arg)
        {
            return true;
        }

        /// <summary>
        /// Requests a new entry in front of the selected row; when the argument is not a row, or
        /// its id is no longer in the server list, nothing is requested.
        /// </summary>
        protected virtual void AddItemAboveExecuteFunction(object o)
        {
            var orw = o as RowData;
            if (orw != null)
            {
                ListEntryBase[] list = _List.ServerList.Cast<ListEntryBase>().ToArray();
                for (int i = 0; i < list.Length; ++i)
                {
                    if (list[i].Id == orw.Id)
                    {
                        // The insert goes before the selected row itself.
                        if (i == 0)
                        {
                            // Passing the selected row's own id makes OnServerInsert place the new
                            // entry at that row's index, pushing the selected row down by one.
                            OnUserInsert(orw.Id, null);
                            return;
                        }
                        else
                        {
                            OnUserInsert(orw.Id, null);
                            return;
                        }
                    }
                }
            }
        }

        protected virtual bool AddItemAboveCanExecuteFunction(object arg)
        {
            return true;
        }

        protected virtual void CopyItemExecuteFunction(object o)
        {
        }

        /// <summary>
        /// Returning false keeps the copy command disabled; the execute method above does nothing.
        /// </summary>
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

        /// <summary>
        /// Expects the grid's selection as a collection of row objects; any other argument type is
        /// ignored and nothing is removed.
        /// </summary>
        protected virtual void DeleteItemExecuteFunction(object o)
        {
            var list = new List<ListEntryBase>();
            var selected = o as ObservableCollection<object>;
            if (selected != null)
            {
                // Rows are not removed from the grid here; they disappear when the server answers
                // with a Remove change.
                list.AddRange(selected.Select(row => row as RowData).Select(rowdata => rowdata.Entry));
                OnUserRemove(list);
            }
        }

        protected virtual bool DeleteItemCanExecuteFunction(object arg)
        {
            return true;
        }

        /// <summary>
        /// Sends one remove request per entry id, in selection order.
        /// </summary>
        protected virtual void OnUserRemove(IEnumerable<ListEntryBase> items)
        {
            foreach (ListEntryBase entry in items)
            {
                _List.ServerListTryRemove(entry.Id);
            }
        }

        protected virtual void OnUserAdd()
        {
            _List.ServerListTryAdd(false);
        }

        protected virtual void OnUserInsert(long id, ListEntryBase item)
        {
            _List.ServerListTryInsert(id, item, false);
        }

        protected virtual void OnUserEdit(ListEntryBase item, ListEntryBase orgItem = null)
        {
            _List.ServerListTryModify(item.Id, item, orgItem, false, false);
        }

        /// <summary>
        /// Gives other types in this assembly a way to submit an edit that still goes through the
        /// overridable OnUserEdit.
        /// </summary>
        internal void DoEditItem(ListEntryBase item, ListEntryBase orgItem = null)
        {
            OnUserEdit(item, orgItem);
        }

        /// <summary>
        /// Builds columns in ParameterConfig order; index counts only columns actually created, so
        /// it gives both the cell position in the bound path and the header pairing.
        /// </summary>
        protected virtual IEnumerable<GridViewColumn> CreateTableColumns(AdapterTableEntry ate)
        {
            var items = new List<GridViewColumn>();

            int index = 0;

            foreach (ParameterViewConfig config in ParameterConfig)
            {
                // Example: the third created column gets "[2].Content", binding to the Content of
                // the row's cell at index 2, which GetRowDataFromEntry added in the same parameter
                // order.
                string propertyPath = string.Format("[{0}].Content", index);
                GridViewColumn column = CreateTableColumn(ate, index, propertyPath, config);
                if (column != null)
                {
                    column.Name = config.ParameterConfig.Name;
                    CreateHeaderTranslation(ate, column, config);
                    items.Add(column);
                    ++index;
                }
            }


            return items;
        }

        /// <summary>
        /// Binds the column header to the Text of a new view model and records it on the table
        /// entry, so later localization passes can change the header without rebuilding the column.
        /// </summary>
        protected void CreateHeaderTranslation(AdapterTableEntry ate, GridViewColumn column, ParameterViewConfig config)
        {
            var vm = new HeaderTranslationVm(config);
            var binding = new Binding();
            binding.Path = new PropertyPath("Text");
            binding.Source = vm;
            column.SetBinding(GridViewColumn.HeaderProperty, binding);
            ate.HeaderTranslations.Add(vm);
        }

        /// <summary>
        /// Chooses the column kind from the parameter: check box for bool values, combo box for
        /// enum configurations, otherwise a plain data column, with numeric limits and format for
        /// double and int value configurations.
        /// </summary>
        protected virtual GridViewColumn CreateTableColumn(AdapterTableEntry tableEntry, int columnIndex, string propertyPath, ParameterViewConfig config)
        {
            // A column is read-only when the parameter is, or when the view explicitly marks it
            // not writable; a parameter without view settings is writable.
            var columnReadOnly = config.ParameterConfig.IsReadOnly || (config.ViewConfig != null && config.ViewConfig.Writable == false);

            // Create Columns
            if (config.ParameterConfig.ValueType == typeof (bool))
            {
                // Single click on the current cell enters edit mode, so a check box toggles
                // without a separate click to start editing.
                var gridViewCheckBoxColumn = new GridViewCheckBoxColumn {IsReadOnly = columnReadOnly, DataType = typeof (bool), EditTriggers = GridViewEditTriggers.CurrentCellClick, AutoSelectOnEdit = true};

                var memberBinding = new Binding();
                memberBinding.Path = new PropertyPath(propertyPath);
                gridViewCheckBoxColumn.DataMemberBinding = memberBinding;
                gridViewCheckBoxColumn.EditTriggers = GridViewEditTriggers.CurrentCellClick;
                return gridViewCheckBoxColumn;
            }
            ParameterEnumConfig enumConfig = config.ParameterConfig as ParameterEnumConfig;
            if (enumConfig != null)
            {
                // Each enum column gets its own container, registered on the table entry so its
                // item texts can be localized later.
                var gridViewComboBoxColumn = new GridViewComboBoxColumn {IsReadOnly = columnReadOnly};
                var enumvm = new EnumValueVmContainer(enumConfig);
                tableEntry.EnumTranslations.Add(enumvm);
                gridViewComboBoxColumn.ItemsSource = enumvm.Items;
                gridViewComboBoxColumn.DataType = enumConfig.ValueType;
                var memberBinding = new Binding();

                memberBinding.Path = new PropertyPath(propertyPath);
                // The converter maps the raw stored value to the matching item for display and
                // back again when the user picks one.
                memberBinding.Converter = enumvm.CreateConverter();
                gridViewComboBoxColumn.DataMemberBinding = memberBinding;
                gridViewComboBoxColumn.DisplayMemberPath = "Text";
                return gridViewComboBoxColumn;
            }
            var column = new GridViewDataColumn {IsReadOnly = columnReadOnly, DataType = config.ParameterConfig.ValueType};
            var memb = new Binding();
            memb.Path = new PropertyPath(propertyPath);
            column.DataMemberBinding = memb;

            // Double parameters get min and max limits on the column and a display format derived
            // from the decimal places.
            var dblConfig = config.ParameterConfig as ParameterConfigValue<double>;
            if (dblConfig != null)
            {
                Table.SetMinValue(column, dblConfig.Min);
                Table.SetMaxValue(column, dblConfig.Max);
                // Example: DecimalPlaces 2 gives "0.00"; a null value counts as 0 and leaves "0.".
                string df = "0.";
                for (int i = 0; i < dblConfig.DecimalPlaces.GetValueOrDefault(); ++i)
                {
                    df += "0";
                }
                column.DataFormatString = df;
                return column;
            }

            var intConfig = config.ParameterConfig as ParameterConfigValue<int>;
            if (intConfig != null)
            {
                // Int limits are converted to nullable double, and a missing limit stays null.
                Table.SetMinValue(column, intConfig.Min == null ? default(double?) : intConfig.Min.Value);
                Table.SetMaxValue(column, intConfig.Max == null ? default(double?) : intConfig.Max.Value);
                return column;
            }

            return column;
        }

        /// <summary>
        /// Replaces the whole row collection with one row per server entry, keeping the server
        /// order.
        /// </summary>
        protected virtual void OnServerSync(RowDataCollection items, IEnumerable<ListEntryBase> entries)
        {
            // 1. Clear
            items.Clear();
            // 2. Set every entry to the table
            foreach (ListEntryBase entry in entries)
            {
                items.Add(GetRowDataFromEntry(entry, ParameterConfig));
            }
        }

        protected virtual void OnServerClear(RowDataCollection items)
        {
            items.Clear();
        }

        /// <summary>
        /// Appends rows in the order the entries arrive.
        /// </summary>
        protected virtual void OnServerAdd(RowDataCollection items, IEnumerable<ListEntryBase> entries)
        {
            foreach (ListEntryBase entry in entries)
            {
                items.Add(GetRowDataFromEntry(entry, ParameterConfig));
            }
        }

        /// <summary>
        /// Inserts the entries as a block in front of the row with the given id. Example: ids 5, 7,
        /// 9, insert at 9 with entries A and B gives 5, 7, A, B, 9.
        /// </summary>
        protected virtual void OnServerInsert(RowDataCollection items, IEnumerable<ListEntryBase> entries, long id)
        {
            int? index = FindIndexFromEntryId(items, id);
            if (index == null)
            {
                throw new InvalidOperationException("Something is wrong with the list. Could not find index from id!");
            }
            var insertIndex = index.Value;
            foreach (ListEntryBase entry in entries)
            {
                // Advancing the index keeps the new entries in their given order instead of
                // reversing them.
                items.Insert(insertIndex, GetRowDataFromEntry(entry, ParameterConfig));
                ++insertIndex;
            }
        }

        /// <summary>
        /// Looks up each id again before removing, because every removal shifts the indexes of
        /// later rows; an unknown id throws, and rows removed before it stay removed.
        /// </summary>
        protected virtual void OnServerRemove(RowDataCollection items, IEnumerable<long> ids)
        {
            int? index;

            foreach (long id in ids)
            {
                index = FindIndexFromEntryId(items, id);
                if (index == null)
                {
                    throw new InvalidOperationException("Unknown id was modified");
                }
                items.RemoveAt(index.Value);
            }
        }

        /// <summary>
        /// Replaces each matching row with a newly built RowData instead of changing its cells, so
        /// the whole row is rebound; an unknown id throws and earlier replacements remain.
        /// </summary>
        protected virtual void OnServerModify(RowDataCollection items, IEnumerable<ListEntryBase> entries)
        {
            int? index;
            foreach (ListEntryBase entry in entries)
            {
                index = FindIndexFromEntryId(items, entry.Id);
                if (index == null)
                {
                    throw new InvalidOperationException("Unknown id was modified");
                }
                items[index.Value] = GetRowDataFromEntry(entry, ParameterConfig);
            }
        }

        /// <summary>
        /// Linear search returning the index of the first row with the id, or null when none
        /// matches.
        /// </summary>
        protected static int? FindIndexFromEntryId(RowDataCollection items, long entryId)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].Id == entryId)
                    return i;
            }
            return null;
        }

        #region Server logic

        /// <summary>
        /// Builds a row for an entry with one cell per view parameter, in the same order the
        /// columns were created, so a column's "[n].Content" path finds the matching cell.
        /// </summary>
        protected virtual RowData GetRowDataFromEntry(ListEntryBase entry, IEnumerable<ParameterViewConfig> config)
        {
            var data = CreateRowData(entry);
            // With inline editing off, edits made directly in the grid are not passed on to the
            // server.
            data.InformServerOnModify = SupportInlineEdit;
            foreach (ParameterViewConfig viewConfig in config)
            {
                data.Add(CreateCellData(data, viewConfig));
            }
            return data;
        }

        /// <summary>
        /// Virtual factory so derived adapters can supply their own row type; the row keeps a
        /// reference to this adapter.
        /// </summary>
        protected virtual RowData CreateRowData(ListEntryBase entry)
        {
            var data = new RowData(this, entry);
            return data;
        }

        protected virtual CellData CreateCellData(RowData rowData, ParameterViewConfig cellConfig)
        {
            var cdata = new CellData(rowData, cellConfig);
            return cdata;
        }

        #endregion //Server logic

        #endregion //Methods

        #region Properties

        /// <summary>
        /// Indicates the inline editing feature is supported. Default: true
        /// </summary>
        [DefaultValue(true)]
        public bool SupportInlineEdit { get; set; }

        public bool ModifyWithOldValue { get; set; }

        #endregion //Properties
    }
}
