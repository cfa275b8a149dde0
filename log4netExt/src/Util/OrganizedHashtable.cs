namespace log4net.Util
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    /// Common Hashtable With Organized Retrieval
    /// </summary>
    public class OrganizedHashtable : Hashtable
    {
        #region Fields

        /// <summary>
        /// The m_organization.
        /// </summary>
        private Dictionary<object, int> m_organization;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizedHashtable"/> class.
        /// </summary>
        public OrganizedHashtable()
            : base()
        {
            m_organization = new Dictionary<object, int>();
        }

        #endregion

        #region Properties

        #endregion

        #region Public Methods

        /// <summary>
        /// base.Add runs first, so a duplicate key throws before the counter is added, keeping both
        /// tables in step.
        /// </summary>
        public override void Add(object key, object value)
        {
            base.Add(key, value);
            m_organization.Add(key, 0);
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Indexer to the underlying Hashtable
        /// </summary>
        public override object this[object key]
        {
            // Each read raises the key's usage count. Reading a key never added throws
            // KeyNotFoundException from the dictionary instead of returning null.
            get
            {
                // check out this key more often as usual
                m_organization[key] = m_organization[key] + 1;

                return base[key];
            }

            set
            {
                // Setting, whether new or existing, resets the count to 0, so a fresh value starts
                // as least used.
                m_organization[key] = 0;

                base[key] = value;
            }
        }

        #endregion

        #region Overloading methods that manage organization

        /// <summary>
        /// The clear.
        /// </summary>
        public override void Clear()
        {
            // Both tables are cleared together, so every stored key always has a counter.
            this.m_organization.Clear();
            base.Clear();
        }

        /// <summary>
        /// The remove.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        public override void Remove(object key)
        {
            this.m_organization.Remove(key);
            base.Remove(key);
        }

        #endregion

        #region Deletion of organized objects

        /// <summary>
        /// Removes the least referenced entries until the count does not exceed the Schwellwert.
        /// </summary>
        /// <param name="schwellwert">
        /// Maximum number of entries to keep; cleaning only takes effect for values greater than zero.
        /// </param>
        public void DeleteOrganized(int schwellwert)
        {
            if (schwellwert > 0)
            {
                while (this.Count > schwellwert)
                {
                    // Entries with the lowest read count go first. Ties are removed in dictionary
                    // order, e.g. counts a:0, b:0, c:3 with limit 2 removes only one of a and b.
                    var minReferenzed = this.m_organization.Values.Min();

                    // ToList takes a snapshot, because Remove changes the dictionary while this
                    // set is being walked.
                    var remKeys = this.m_organization.Keys.Where(k => this.m_organization[k] <= minReferenzed).ToList();

                    foreach (object key in remKeys)
                    {
                        // Stops inside a tie group once the limit is reached.
                        if (this.Count <= schwellwert)
                        {
                            break;
                        }

                        this.Remove(key);
                    }
                }
            }
        }

        #endregion
    }
}
