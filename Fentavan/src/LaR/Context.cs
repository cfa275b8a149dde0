/*
 * Implements IContext as a thin wrapper that forwards every call to one inner context created in
 * the constructor, upper-casing any key it is given.
 */
using System;

namespace Fentavan.LaR
{
	public class Context : IContext
	{
		#region IContext Members
		private log4net.Context.ContextSkeleton con; 
		
		public Context()
		{
			this.con = new log4net.Context.Context();
		}
		public void Add(string key, object value)
		{
			con.Add(key.ToUpper(), value);
		}

		public void Remove(string key)
		{
			con.Remove(key.ToUpper());
		}

		public void Clear()
		{
			con.Clear();
		}

		public int Count()
		{
			return con.Count();
		}

		public bool Contains(string key)
		{
			return con.Contains(key.ToUpper());
		}

		public string[] GetKeys()
		{
			// The keys come back upper-cased, because Add stored them that way.
			return con.GetKeys();
		}

		public object GetDictionary()
		{
			return con.GetDictionary();
		}
		#endregion
	}
}
