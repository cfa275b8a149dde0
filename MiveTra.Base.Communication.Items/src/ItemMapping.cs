#define CODE_ANALYSIS

namespace MiveTra.Base.Communication.Items
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;
    using Logging;
    /// <summary>
    /// Mapping from Items to Properties and vice versa.
    /// </summary>
    /// <typeparam name="T">The type of the target object.</typeparam>
    public sealed class ItemMappingCollection<T> : IDisposable,ICollection<Item> where T: class
        {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ItemMappingCollection<T>));

        private readonly Dictionary<Item, MappingBaseData<T>> _Mappings = new Dictionary<Item, MappingBaseData<T>>();

        private readonly object _Sync = new object();
        private ItemCollection _ItemCollection = new ItemCollection();

        #region Constructors

        private const int _DefaultIndex = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemMappingCollection{T}" /> class.
        /// </summary>
        /// <param name="targetObject">The target object.</param>
        public ItemMappingCollection(T targetObject = null)
        {
            _TargetObject = targetObject;
            _Transactions=new ConcurrentDictionary<int, List<ItemValueResult>>();
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Adds a mapping from the Item to a Property<para />
        /// The type of the function is supposed to be non generic
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, TValue> AddMapping<TValue>(Expression<Func<T, TValue>> propertyExpression, T targetObject, Item item) where TValue : struct
        {
            return AddMappingIndex(_DefaultIndex, propertyExpression, targetObject, item);
        }

        /// <summary>
        /// Adds a mapping.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, string> AddMapping(Expression<Func<T, string>> propertyExpression, T targetObject, Item item)
        {
            return AddMappingIndex(_DefaultIndex, propertyExpression, targetObject, item);
        }

        /// <summary>
        /// Adds a mapping from the Item to a Property<para />
        /// The type of the function is supposed to be non generic
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, TValue[]> AddMapping<TValue>(Expression<Func<T, TValue[]>> propertyExpression, T targetObject, Item item) where TValue : struct
        {
            return AddMappingIndex(_DefaultIndex, propertyExpression, targetObject, item);
        }

        /// <summary>
        /// Adds a mapping.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, string[]> AddMapping(Expression<Func<T, string[]>> propertyExpression, T targetObject, Item item)
        {
            return AddMappingIndex(_DefaultIndex, propertyExpression, targetObject, item);
        }

        /// <summary>
        /// Adds a mapping for Arrays from the Item to a Property<para />
        /// The type of the function is supposed to be non generic
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="index">Start index for lower bound array.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, TValue> AddMappingIndex<TValue>(int index, Expression<Func<T, TValue>> propertyExpression, T targetObject, Item item) where TValue : struct
        {
            // Value types are converted with ValueTo; arrays and strings use the Try variants
            // below.
            Func<ItemValueResult, TValue> transformation = r => r.ValueTo<TValue>();

            return MapInternal(index, item, propertyExpression, targetObject, transformation);
        }

        /// <summary>
        /// Adds a mapping for Arrays.
        /// </summary>
        /// <param name="index">Start index for lower bound array.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, string> AddMappingIndex(int index, Expression<Func<T, string>> propertyExpression, T targetObject, Item item)
        {
            Func<ItemValueResult, string> transformation = r => r.TryValueToString();

            return MapInternal(index, item, propertyExpression, targetObject, transformation);
        }

        /// <summary>
        /// Adds a mapping for Arrays from the Item to a Property<para />
        /// The type of the function is supposed to be non generic
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="index">Start index for lower bound array.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, TValue[]> AddMappingIndex<TValue>(int index, Expression<Func<T, TValue[]>> propertyExpression, T targetObject, Item item) where TValue : struct
        {
            Func<ItemValueResult, TValue[]> transformation = r => r.TryValueToArray<TValue>();

            return MapInternal(index, item, propertyExpression, targetObject, transformation);
        }

        /// <summary>
        /// Adds a mapping for Arrays.
        /// </summary>
        /// <param name="index">Start index for lower bound array.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public MappingData<T, string[]> AddMappingIndex(int index, Expression<Func<T, string[]>> propertyExpression, T targetObject, Item item)
        {
            Func<ItemValueResult, string[]> transformation = r => r.TryValueToStringArray();

            return MapInternal(index, item, propertyExpression, targetObject, transformation);
        }

        private readonly T _TargetObject;

        /// <summary>
        /// Occurs when an item changed.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs> ItemChanged;

        /// <summary>
        /// Occurs when items changed.
        /// </summary>
        public event EventHandler<ItemsChangedEventArgs> ItemsChanged;

        private void OnItemChanged(ItemChangedEventArgs args)
        {
            EventHandler<ItemChangedEventArgs> itemChanged = ItemChanged;
            if (itemChanged != null)
            {
                try
                {
                    itemChanged(this, args);
                }
                catch (Exception ex)
                {
                    _Logger.Error("Call ItemChanged failed", ex);
                    throw;
                }
            }
        }

        private void OnItemsChanged(IEnumerable<ItemValueResult> results)
        {
            EventHandler<ItemsChangedEventArgs> itemsChanged = ItemsChanged;
            if (itemsChanged != null)
            {
                try
                {
                    itemsChanged.Invoke(this, new ItemsChangedEventArgs(results));
                }
                catch (Exception ex)
                {
                    _Logger.Error("Call ItemChanged failed", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Internals the specified index.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="index">The array index; <see cref="_DefaultIndex"/> otherwise.</param>
        /// <param name="item">The item.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The targetObject.</param>
        /// <param name="readTransformation">Conversions for the incomming Item. <see cref="ItemExtensions" /></param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">item</exception>
        private MappingData<T, TValue> MapInternal<TValue>(int index, Item item, Expression<Func<T, TValue>> propertyExpression, T targetObject, Func<ItemValueResult, TValue> readTransformation)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");
            // A mapping needs some object to write to: either the one given here or the one passed
            // to the constructor.
            if (_TargetObject == null && targetObject == null)
                throw new ArgumentNullException("targetObject");

            Func<T, TValue> getter;
            {
                getter = propertyExpression.Compile();
            }

            Action<T, TValue> setter;
            {
                // Builds a setter by assigning to the same member the getter reads, so the body
                // must be a writable field or property access; a read-only property or a computed
                // expression fails when the lambda is built or compiled, before anything is
                // registered.
                var valueParameter = Expression.Parameter(propertyExpression.Body.Type);
                var setterExpression = Expression.Lambda<Action<T, TValue>>(Expression.Assign(propertyExpression.Body, valueParameter), propertyExpression.Parameters[0], valueParameter);

                setter = setterExpression.Compile();
            }

            var accessor = new MappingData<T, TValue>(getter, setter, GetNameOfProperty(propertyExpression), readTransformation, propertyExpression.ReturnType, targetObject, index);

            // Item and accessor are added together under the lock; adding the same item twice
            // makes the dictionary add throw after the item was already placed in the item
            // collection.
            lock (_Sync)
            {
                _ItemCollection.Add(item);
                _Mappings.Add(item, accessor);
            }

            // The Changing handler only acts inside a transaction: it sets the property at once
            // and parks the result under the transaction counter so the matching Changed call can
            // raise one grouped ItemsChanged event.
            EventHandler<ItemChangedEventArgs> changing = (s, e) =>
            {
                if (e.TransactionCounter != null)
                {
                    SetPropertyAutomatic(e.Result, accessor);

                    // Each mapped item adds its own result to the shared list for the counter, so
                    // a transaction that touches three mapped items yields one list of three
                    // results.
                    _Transactions.GetOrAdd(e.TransactionCounter.Value, i => new List<ItemValueResult>()).Add(e.Result);
                }
            };
            // Without a transaction counter the property is set here and ItemsChanged gets a
            // one-element list. With a counter the property was already set in Changing, and the
            // first Changed call that removes the list raises ItemsChanged for the whole group;
            // later Changed calls with the same counter find nothing and raise only ItemChanged.
            EventHandler<ItemChangedEventArgs> changed = (s, e) =>
            {
                List<ItemValueResult> results;
                if (e.TransactionCounter == null)
                {
                    SetPropertyAutomatic(e.Result, accessor);
                    OnItemsChanged(new[] { e.Result });
                }
                else if (_Transactions.TryRemove(e.TransactionCounter.Value, out results))
                {
                    OnItemsChanged(results);
                }

                // ItemChanged is raised for every Changed call, with or without a transaction, and
                // always after ItemsChanged.
                OnItemChanged(e);
            };

            // The handlers are stored on the accessor so RemoveMapping and RemoveAllMappings can
            // detach exactly these delegates later.
            accessor.ChangedHandler = changed;
            accessor.ChangingHandler = changing;

            item.Changing += changing;
            item.Changed += changed;

            return accessor;
        }

        private static string GetNameOfProperty<TValue>(Expression<Func<T, TValue>> propertyExpression)
        {
            // Only a plain member access such as x => x.Name is accepted; the member name is later
            // matched ordinally against PropertyName in ReadProperty and WriteProperty.
            if (propertyExpression.Body is MemberExpression)
                return ((MemberExpression)propertyExpression.Body).Member.Name;

            throw new InvalidOperationException("Invalid Expression");
        }

        private void SetPropertyAutomatic<TValue>(ItemValueResult result, MappingData<T, TValue> accessor)
        {
            if (!result.HasError)
            {
                // Only error-free results with good quality reach the property; anything else
                // leaves the current value untouched without logging.
                if (result.Quality == DataQuality.Good && result.Quality.HasValue)
                {
                    try
                    {
                        TValue value = accessor.ReadTransformation(result);

                        // The per-mapping target object wins over the collection-wide one given to
                        // the constructor.
                        if (accessor.TargetObject != null)
                        {
                            accessor.Setter(accessor.TargetObject, value);
                        }
                        else
                        {
                            accessor.Setter(_TargetObject, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error("Couldn't set property for " + result.Item.Address.ItemId, ex);
                        // The exception is logged and rethrown, so a failed conversion propagates
                        // out of the item's change event to whoever raised it.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the mapping for the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveMapping(Item item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            lock (_Sync)
            {
                if (_Mappings.ContainsKey(item))
                {
                    item.Changing -= _Mappings[item].ChangingHandler;
                    item.Changed -= _Mappings[item].ChangedHandler;

                    _Mappings[item].ChangedHandler = null;
                    _Mappings[item].ChangingHandler = null;

                    _Mappings.Remove(item);
                }
            }

            // The item is disposed even when it had no mapping in this collection, and it is
            // removed from the item collection only after disposal.
            item.Dispose();
            _ItemCollection.Remove(item);
        }

        /// <summary>
        /// Removes all mappings.
        /// </summary>
        public void RemoveAllMappings()
        {
            lock (_Sync)
            {
                foreach (KeyValuePair<Item, MappingBaseData<T>> data in _Mappings)
                {
                    data.Key.Changing -= data.Value.ChangingHandler;
                    data.Key.Changed -= data.Value.ChangedHandler;

                    data.Value.ChangingHandler = null;
                    data.Value.ChangedHandler = null;
                }
                _Mappings.Clear();
            }

            // All items are disposed before the collection is cleared, so they cannot be reused
            // after this call.
            _ItemCollection.Dispose();
            _ItemCollection.Clear();
        }

        /// <summary>
        /// Gets the mapping data for item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public MappingBaseData<T> GetMappingDataForItem(Item item)
        {
            lock (_Sync)
            {
                if (_Mappings.ContainsKey(item))
                {
                    return _Mappings[item];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the items with given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public IEnumerable<Item> GetItemsWithIndex(int index)
        {
            lock (_Sync)
            {
                // The result is copied into an array inside the lock so callers never enumerate
                // the dictionary while another thread changes it.
                return _Mappings.Where(i => i.Value.Index == index).Select(i => i.Key).ToArray();
            }
        }

        #endregion

        #region ReadWrite

        /// <summary>
        /// Gets the item collection of this <see cref="ItemMappingCollection{T}"/>.
        /// </summary>
        public ItemCollection ItemCollection
        { get { return _ItemCollection; } }

        /// <summary>
        /// Reads object data and writes them to the object
        /// </summary>
        /// <param name="targetObject">The target object. null if write to defined object.</param>
        /// <returns>Collection of results.</returns>
        public ItemValueResults ReadObject(T targetObject = null)
        {
            return ReadIndex(_DefaultIndex, targetObject);
        }

        /// <summary>
        /// Reads the array with given start index.
        /// </summary>
        /// <param name="index">Start index for lower bound array .</param>
        /// <param name="targetObject"></param>
        /// <returns></returns>
        public ItemValueResults ReadIndex(int index, T targetObject = null)
        {
            return ReadIndexInternal(index, targetObject, null);
        }

        /// <summary>
        /// Reads the array.
        /// </summary>
        /// <returns></returns>
        public ItemValueResults ReadArray(T targetObject = null)
        {
            return ReadIndexInternal(null, targetObject, null);
        }

        /// <summary>
        /// Reads the property.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public ItemValueResult ReadProperty<TValue>(Expression<Func<T, TValue>> propertyExpression, T targetObject = null, int index = _DefaultIndex)
        {
            // Takes the first result without checking the count; if no mapping matches the
            // property name and index, the results list is empty.
            return ReadIndexInternal(index, targetObject, GetNameOfProperty(propertyExpression)).Results[0];
        }

        private ItemValueResults ReadIndexInternal(int? index, T targetObject, string propertyName)
        {
            KeyValuePair<Item, MappingBaseData<T>>[] itemsWithIndex;

            lock (_Sync)
            {
                // The matching mappings are copied under the lock; the read itself runs outside it
                // so a slow device read does not block mapping changes.
                itemsWithIndex =
                    _Mappings.Where(
                        i =>
                        (index == null || i.Value.Index == index.Value)
                        && (string.IsNullOrEmpty(propertyName) || propertyName.Equals(i.Value.PropertyName, StringComparison.Ordinal)))
                             .ToArray();
            }

            int j = 0;
            // Results are matched back to mappings by position, so this relies on the read
            // returning one result per item in the order the items were passed.
            ItemValueResults results = _ItemCollection.Read(itemsWithIndex.Select(i => i.Key));

            foreach (ItemValueResult result in results.Results)
            {
                if (!result.HasError)
                {
                    try
                    {
                        MappingBaseData<T> accessor = itemsWithIndex[j].Value;
                        var value = accessor.ReadTransformationBase(result);

                        // Precedence for the write target: the object passed to this call, then
                        // the mapping's own target, then the constructor's target, the last only
                        // for the default index.
                        if (targetObject != null)
                        {
                            accessor.SetterBase(targetObject, value);
                        }
                        else if (accessor.TargetObject != null)
                        {
                            accessor.SetterBase(accessor.TargetObject, value);
                        }
                        else if (index == _DefaultIndex)
                        {
                            accessor.SetterBase(_TargetObject, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error("Couldn't set property for " + result.Result.Item.Address.ItemId, ex);
                        throw;
                    }
                }
                // The position counter advances for failed results too, keeping it aligned with
                // the mapping array.
                j++;
            }

            return results;
        }

        /// <summary>
        /// Writes object values to items.
        /// </summary>
        /// <param name="request">if equal null (not default) writes values to targetobject otherwise gets the values from request.</param>
        /// <returns></returns>
        public ItemResults WriteObject(T request = null)
        {
            return WriteIndex(_DefaultIndex, request);
        }

        /// <summary>
        /// Write the array with given start index.
        /// </summary>
        /// <param name="index">Start index for lower bound array.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public ItemResults WriteIndex(int index, T request)
        {
            return WriteIndexInternal(index, request, null);
        }

        /// <summary>
        /// Write the array.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public ItemResults WriteArray(T request)
        {
            return WriteIndexInternal(null, request, null);
        }

        /// <summary>
        /// Writes the property.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="request">The request.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Unter .NET 4.5 ist dies keine Warnung mehr!")]
        public ItemResult WriteProperty<TValue>(Expression<Func<T, TValue>> propertyExpression, T request = null, int index = _DefaultIndex)
        {
            // Same as ReadProperty: the first result is taken without checking the count.
            return WriteIndexInternal(index, request, GetNameOfProperty(propertyExpression)).Results[0];
        }

        private ItemResults WriteIndexInternal(int? index, T request, string propertyName)
        {
            KeyValuePair<Item, MappingBaseData<T>>[] itemsWithIndex;

            lock (_Sync)
            {
                itemsWithIndex = _Mappings.Where(
                    i =>
                    (index == null || i.Value.Index == index.Value)
                    && (string.IsNullOrEmpty(propertyName) || propertyName.Equals(i.Value.PropertyName, StringComparison.Ordinal))).ToArray();
            }

            List<object> values = new List<object>();
            List<Item> items = new List<Item>();

            foreach (var m in itemsWithIndex)
            {
                try
                {
                    MappingBaseData<T> accessor = m.Value;
                    object value = null;
                    // Value source precedence mirrors reading: the request object, then the
                    // mapping's own target, then the constructor's target; if none is set the
                    // value stays null.
                    if (request != null)
                    {
                        value = accessor.GetterBase(request);
                    }
                    else if (m.Value.TargetObject != null)
                    {
                        value = accessor.GetterBase(m.Value.TargetObject);
                    }
                    else if (_TargetObject != null)
                    {
                        value = accessor.GetterBase(_TargetObject);
                    }

                    // A null string is sent as an empty string; other null values, including a
                    // null array, are passed on as null.
                    if (value == null && m.Value.ReturnType == typeof(string))
                        value = string.Empty;

                    // The write transformation is optional and runs after the null-string
                    // substitution, so it never sees a null string.
                    if (accessor.WriteTransformationBase != null)
                        value = accessor.WriteTransformationBase(value);

                    values.Add(value);
                    items.Add(m.Key);
                }
                catch (Exception ex)
                {
                    _Logger.Error("Couldn't get property for " + m.Key.Address.ItemId, ex);
                    throw;
                }
            }

            // Items and values are collected in matching order so the write can pair them by
            // position.
            return _ItemCollection.Write(items, values.ToArray());
        }

        #endregion

        /// <summary>
        /// Returns an enumerator over the mapped items.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<Item> GetEnumerator()
        {
            return _ItemCollection.GetEnumerator();
        }

        void ICollection<Item>.Add(Item item)
        {
            _ItemCollection.Add(item);
        }

        void ICollection<Item>.Clear()
        {
            _ItemCollection.Clear();
        }

        bool ICollection<Item>.Contains(Item item)
        {
            return _ItemCollection.Contains(item);
        }

        void ICollection<Item>.CopyTo(Item[] array, int arrayIndex)
        {
            _ItemCollection.CopyTo(array, arrayIndex);
        }

        bool ICollection<Item>.Remove(Item item)
        {
            return _ItemCollection.Remove(item);
        }


        int ICollection<Item>.Count
        {
            get { return _ItemCollection.Count; }
        }

        bool ICollection<Item>.IsReadOnly
        {
            get { return _ItemCollection.IsReadOnly; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Keys are transaction counters; each list holds results gathered by Changing handlers
        /// until the matching Changed call removes it.
        /// </summary>
        private readonly ConcurrentDictionary<int, List<ItemValueResult>> _Transactions;
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_Sync)
                {
                    // Unlike RemoveMapping, disposal clears the map without detaching the Changing
                    // and Changed handlers from the items.
                    _Mappings.Clear();
                }

                // The null check makes a second Dispose call harmless; afterwards ItemCollection
                // returns null and reads or writes fail.
                if (_ItemCollection != null)
                {
                    _ItemCollection.Dispose();
                    _ItemCollection = null;
                }
            }
        }

    }

    /// <summary>
    /// Mapping Base
    /// </summary>
    public abstract class MappingBaseData<T>
    {
        internal EventHandler<ItemChangedEventArgs> ChangingHandler { get; set; }
        internal EventHandler<ItemChangedEventArgs> ChangedHandler { get; set; }

        /// <summary> The object we use to get and set our intern data</summary>
        public T TargetObject { get; protected set; }

        /// <summary> The array index of the item; -1 if item is no array</summary>
        public int Index { get; protected set; }

        protected internal Type ReturnType { get; protected set; }

        /// <summary>
        /// Getter
        /// </summary>
        protected internal Func<T, object> GetterBase { get; protected set; }

        /// <summary>
        /// Setter
        /// </summary>
        protected internal Action<T, object> SetterBase { get; protected set; }

        /// <summary>
        /// Name of the property
        /// </summary>
        protected internal string PropertyName { get; protected set; }

        /// <summary> Transformation for the incomming Value</summary>
        protected internal Func<ItemValueResult, object> ReadTransformationBase { get; protected set; }

        /// <summary> Transformation for the outgoing Value</summary>
        protected internal Func<object, object> WriteTransformationBase { get; protected set; }
    }

    /// <summary>
    /// Class for accessing the data of a spezific item.
    /// </summary>
    /// <typeparam name="T">The type of the target object.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    public class MappingData<T, TValue> : MappingBaseData<T>
    {
        internal MappingData(Func<T, TValue> getter, Action<T, TValue> setter, string propertyName, Func<ItemValueResult, TValue> readTransformation, Type type, T targetObject, int index)
        {
            Getter = getter;
            // The base getter boxes the typed value so the write path can handle every mapping as
            // object.
            base.GetterBase = (T i) => (object)Getter(i);

            Setter = setter;
            base.PropertyName = propertyName;

            // The cast unboxes to TValue exactly, so the read transformation must return a value
            // of TValue itself, not a convertible type.
            base.SetterBase = (T i, object o) => Setter(i, (TValue)o);

            ReadTransformation = readTransformation;
            base.ReadTransformationBase = (i) => ReadTransformation(i);

            ReturnType = type;
            TargetObject = targetObject;
            Index = index;
        }

        /// <summary>
        /// Getter
        /// </summary>
        internal Func<T, TValue> Getter { get; private set; }

        /// <summary>
        /// Setter
        /// </summary>
        internal Action<T, TValue> Setter { get; private set; }

        /// <summary> Transformation for the incomming Value</summary>
        public Func<ItemValueResult, TValue> ReadTransformation { get; set; }

        /// <summary> Transformation for the outgoing Value</summary>
        public Func<object, TValue> WriteTransformation
        {
            // The getter wraps the current base transformation; reading it while none is set
            // yields a delegate that fails when called.
            get { return (i) => (TValue)WriteTransformationBase(i); }
            // Stored as an object-returning delegate, so the typed transformation result is boxed
            // before being handed to the write.
            set { WriteTransformationBase = i => value(i); }
        }
    }


    /// <summary>
    /// Collection of results of changed items.
    /// </summary>
    public class ItemsChangedEventArgs : EventArgs
    {
        private readonly ReadOnlyCollection<ItemValueResult> _Results;
        /// <summary>
        /// Creates a new instance of <see cref="ItemsChangedEventArgs"/>
        /// </summary>
        /// <param name="results">The results.</param>
        public ItemsChangedEventArgs(IEnumerable<ItemValueResult> results)
    {
            if (results == null)
        	{
                throw new ArgumentNullException("results");
            }

            // The results are copied into a list so later changes to the source sequence do not
            // alter the event data.
            _Results = new ReadOnlyCollection<ItemValueResult>(results.ToList());
        }

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>
        /// The results.
        /// </value>
        public ReadOnlyCollection<ItemValueResult>  Results { get { return _Results; } }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public bool HasErrors
        {
            get
            {
                // Stops at the first failed result; an empty collection reports no errors.
                foreach (ItemValueResult itemValueResult in _Results)
                {
                    if (itemValueResult.HasError)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
