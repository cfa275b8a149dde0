namespace log4net.Util
{
	/// <summary>
	/// This class is a <see cref="GlobalContext"/> with automatic uppercase conversion
	/// of context properties. This is necessary because of the character handling 
	/// behaviour of sql-server.
	/// </summary>
	public sealed class FentavanGlobalContextProperties
	{
		#region Internal Constructors

		/// <summary>
		/// Internal constructor
		/// </summary>
		internal FentavanGlobalContextProperties()
		{
		}

		#endregion Internal Constructors

		#region Public Instance Properties

		/// <summary>
		/// Gets or sets the value of a property
		/// </summary>
		/// <value>
		/// The value for the property with the specified key
		/// </value>
		/// <remarks>
		/// <para>
		/// Gets or sets the value of a property
		/// </para>
		/// </remarks>
		public object this[string key]
		{
			// Keys are upper-cased on get, set and remove, so "user" and "User" address the same
			// GlobalContext entry. A null key throws NullReferenceException from ToUpper.
			get { return GlobalContext.Properties[key.ToUpper()]; }
			set { GlobalContext.Properties[key.ToUpper()] = value; }
		}

		#endregion Public Instance Properties

		#region Public Instance Methods

		/// <summary>
		/// Remove a property from the global context.
		/// </summary>
		/// <param name="key">the key for the entry to remove</param>
		/// <remarks>
		/// <para>
		/// The key is converted to upper case before the entry is removed
		/// from the GlobalContext.Properties object.
		/// </para>
		/// </remarks>
		public void Remove(string key)
		{
            GlobalContext.Properties.Remove(key.ToUpper());
		}

		/// <summary>
		/// Clear the global context properties
		/// </summary>
		public void Clear()
		{
			// Clear empties all of GlobalContext.Properties, including entries set directly on
			// GlobalContext under keys that are not upper case.
			GlobalContext.Properties.Clear();
		}
        #endregion Public Instance Methods
    }
}
