namespace MiveTra.Base.Communication.Items
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A collection of items that are read and written together; each item goes through its own
    /// item manager, and results come back in the order of the items passed.
    /// </summary>
    public sealed class ItemCollection : ICollection<Item>, IDisposable
    {
        /// <summary>
        /// Items
        /// </summary>
        private readonly List<Item> _Items = new List<Item>();

        /// <summary>
        /// Read the given items
        /// </summary>
        /// <param name="items">items to read</param>
        /// <returns>one result per item, in input order</returns>
        public ItemValueResults Read(IEnumerable<Item> items)
        {
            Item[] array = items.ToArray();
            ItemValueResult[] results = new ItemValueResult[array.Length];
            HandOn(array, results, r => new ItemValueResult(null, DataQuality.NotConnected, null, r), (manager, group, positions) => manager.Read(group).Results);
            return new ItemValueResults(results);
        }

        /// <summary>
        /// Write the given values to the given items, paired by position
        /// </summary>
        /// <param name="items">items to write</param>
        /// <param name="values">values to write</param>
        /// <returns>one result per item, in input order</returns>
        public ItemResults Write(IEnumerable<Item> items, object[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            Item[] array = items.ToArray();
            ItemResult[] results = new ItemResult[array.Length];
            HandOn(array, results, r => r, (manager, group, positions) => manager.Write(group, positions.Select(p => values[p]).ToArray()).Results);
            return new ItemResults(results);
        }

        /// <summary>
        /// Items without a manager get NotConnected; the others go to their manager (which reports the
        /// ones not connected), one call per manager.
        /// </summary>
        private static void HandOn<TResult>(Item[] items, TResult[] results, Func<ItemResult, TResult> notConnected, Func<ItemManager, Item[], int[], IList<TResult>> call)
        {
            foreach (IGrouping<ItemManager, int> group in Enumerable.Range(0, items.Length).GroupBy(i => items[i].Manager))
            {
                int[] positions = group.ToArray();
                if (group.Key == null)
                {
                    foreach (int position in positions)
                    {
                        results[position] = notConnected(new ItemResult(items[position], ResultCode.NotConnected, "item not connected"));
                    }

                    continue;
                }

                IList<TResult> managerResults = call(group.Key, positions.Select(p => items[p]).ToArray(), positions);
                for (int k = 0; k < positions.Length; k++)
                {
                    results[positions[k]] = managerResults[k];
                }
            }
        }

        /// <summary>
        /// Disposes the contained items
        /// </summary>
        public void Dispose()
        {
            foreach (Item item in this.ToArray())
            {
                item.Dispose();
            }
        }

        #region ICollection<Item>

        public void Add(Item item)
        {
            lock (_Items)
            {
                _Items.Add(item);
            }
        }

        public void Clear()
        {
            lock (_Items)
            {
                _Items.Clear();
            }
        }

        public bool Contains(Item item)
        {
            lock (_Items)
            {
                return _Items.Contains(item);
            }
        }

        public void CopyTo(Item[] array, int arrayIndex)
        {
            lock (_Items)
            {
                _Items.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(Item item)
        {
            lock (_Items)
            {
                return _Items.Remove(item);
            }
        }

        public int Count
        {
            get { return _Items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<Item> GetEnumerator()
        {
            lock (_Items)
            {
                return _Items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
