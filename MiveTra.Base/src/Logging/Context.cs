namespace MiveTra.Base.Logging
{
    /// <summary>
    /// A bag of properties that is logged together with a message of an <see cref="IContextLogger"/>.
    /// Keys ignore case.
    /// </summary>
    public class Context
    {
        /// <summary>
        /// Holds the context of the logging library.
        /// </summary>
        private readonly Fentavan.LaR.IContext _InternalContext = new Fentavan.LaR.Context();

        /// <summary>
        /// Gets the context of the logging library.
        /// </summary>
        internal Fentavan.LaR.IContext InternalContext
        {
            get
            {
                return _InternalContext;
            }
        }

        /// <summary>
        /// Adds a property.
        /// </summary>
        public void Add(string key, object value)
        {
            _InternalContext.Add(key, value);
        }

        /// <summary>
        /// Removes a property.
        /// </summary>
        public void Remove(string key)
        {
            _InternalContext.Remove(key);
        }

        /// <summary>
        /// Removes all properties.
        /// </summary>
        public void Clear()
        {
            _InternalContext.Clear();
        }
    }
}
