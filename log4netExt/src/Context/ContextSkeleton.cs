using log4net.Util;
using log4net.Core;

namespace log4net.Context {

    /// <summary>
    /// Custom key/value store for logging properties; each instance owns its own dictionary.
    /// </summary>
    public abstract class ContextSkeleton : IContext {
        private PropertiesDictionary m_dictionary;

        protected PropertiesDictionary Dictionary {
            get { return m_dictionary; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected ContextSkeleton() {
            m_dictionary = new PropertiesDictionary();
        }
        #region IContext Member
        /// <summary>
        /// Adds a %Dictionary value. 
        /// </summary>
        /// <param name="key">the key</param>
        /// <param name="value">the value</param>
        public virtual void Add(string key, object value) {
            // The indexer overwrites an existing key instead of throwing on duplicates.
            m_dictionary[key] = value;
        }

        /// <summary>
        /// Removes the specified key from the dictionary
        /// </summary>
        /// <param name="key">The key to remove</param> 
        public virtual void Remove(string key) {
            m_dictionary.Remove(key);
        }

        /// <summary>
        /// Clears the dictionary
        /// </summary> 
        public virtual void Clear() {
            m_dictionary.Clear();
        }

        /// <summary>
        /// A method rather than a property, as declared by IContext.
        /// </summary>
        public virtual int Count() {
            return m_dictionary.Count;
        }

        public virtual bool Contains(string key) {
            return Dictionary.Contains(key);
        }

        public virtual string[] GetKeys() {
            return m_dictionary.GetKeys();
        }

        public virtual ReadOnlyPropertiesDictionary GetDictionary() {
            // A new read-only wrapper on each call; callers cannot change the store through it.
            return new ReadOnlyPropertiesDictionary(Dictionary);
        }
        #endregion
    }
}
