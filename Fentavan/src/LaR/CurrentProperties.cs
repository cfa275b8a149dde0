using log4net;

namespace Fentavan.LaR	
{
	/// <summary>
	/// Static facade over one shared ThreadContextProperties; the private constructor means no
	/// instances exist and every access goes through Properties.
	/// </summary>
	public sealed class ThreadContext
	{
		private static readonly ThreadContextProperties s_properties;
		
		private ThreadContext()
		{
		}

		/// <summary>
		/// The static constructor creates the single properties object once per AppDomain, before
		/// the first use of Properties.
		/// </summary>
		static ThreadContext()
		{
			s_properties = new ThreadContextProperties();	
		}
		  
		public static ThreadContextProperties Properties
		{
			get { return s_properties; }
		}
	}
	
	/// <summary>
	/// Forwards each call to FentavanThreadContext.Properties, so values live in that store and this
	/// wrapper holds no state of its own.
	/// </summary>
	public class ThreadContextProperties
	{
		/// <summary>
		/// Internal constructor so that only this library creates the instance exposed by
		/// ThreadContext.Properties.
		/// </summary>
		internal ThreadContextProperties()
		{
		}
		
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
			// Keys are passed unchanged here, unlike Context, which upper-cases them; "Id" and
			// "ID" therefore name different entries.
			get { return FentavanThreadContext.Properties[key]; }
			set { FentavanThreadContext.Properties[key] = value; }
		}

		/// <summary>
		/// Remove a property
		/// </summary>
		/// <param name="key">the key for the entry to remove</param>
		/// <remarks>
		/// <para>
		/// Remove the value for the specified <paramref name="key"/>  
		/// from the context properties.
		/// </para>
		/// </remarks>
		public void Remove(string key)
		{
			FentavanThreadContext.Properties.Remove(key);
		}
	
		/// <summary>
		/// Clear all the context properties
		/// </summary>
		public void Clear()
		{
			FentavanThreadContext.Properties.Clear();
		}		
	}

	

	/// <summary>
	/// Same shape as ThreadContext, but backed by FentavanGlobalContext, so values set here are
	/// shared across threads.
	/// </summary>
	public sealed class GlobalContext
	{
		private static readonly GlobalContextProperties s_properties;
		
		private GlobalContext()
		{
		}

		static GlobalContext()
		{
			s_properties = new GlobalContextProperties();	
		}
		  
		public static GlobalContextProperties Properties
		{
			get { return s_properties; }
		}
	}
	
	/// <summary>
	/// Forwards to FentavanGlobalContext.Properties and keeps no state; keys are passed as given,
	/// without changing case.
	/// </summary>
	public class GlobalContextProperties
	{
		internal GlobalContextProperties()
		{
		}
		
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
			get { return FentavanGlobalContext.Properties[key]; }
			set { FentavanGlobalContext.Properties[key] = value; }
		}

		/// <summary>
		/// Remove a property
		/// </summary>
		/// <param name="key">the key for the entry to remove</param>
		/// <remarks>
		/// <para>
		/// Remove the value for the specified <paramref name="key"/>  
		/// from the context properties.
		/// </para>
		/// </remarks>
		public void Remove(string key)
		{
			FentavanGlobalContext.Properties.Remove(key);
		}
	
		/// <summary>
		/// Clear all the context properties
		/// </summary>
		public void Clear()
		{
			FentavanGlobalContext.Properties.Clear();
		}			
	}
	
}
