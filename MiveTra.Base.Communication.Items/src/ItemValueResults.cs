using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiveTra.Base.Communication.Items
{
	/// <summary>
	/// Aufnahme der Ergebnisse eines asynchronen Lese-Services
	/// </summary>
	public struct ItemValueResults
	{
		private ReadOnlyCollection<ItemValueResult> _Results;
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="results">Liste der einzelnen Werte</param>
		public ItemValueResults(IEnumerable<ItemValueResult> results)
		{
			// The copy keeps later changes to the source sequence out; a null sequence throws
			// ArgumentNullException.
			this._Results = new ReadOnlyCollection<ItemValueResult>(new List<ItemValueResult>(results));
		}
		/// <summary>
		/// Liste der einzelnen Werte
		/// </summary>
		public ReadOnlyCollection<ItemValueResult> Results
		{
			get { return _Results; }
		}

		#region Fehlerstatus
		/// <summary>
		/// Enthält mindestens eines der Ergebnisse einen Fehler?
		/// </summary>
		public bool HasErrors
		{
			get
			{
				// A default-constructed struct leaves _Results null, and that case reports no
				// errors.
				if (_Results == null) return false;
				foreach (ItemValueResult item in _Results)
					if (item.HasError) return true;
				return false;
			}
		}
		#endregion

		#region Default-Implementierung von Object
		public override string ToString()
		{
			return base.ToString();
		}
		public override bool Equals(object obj)
		{
			// ValueType.Equals compares the field by reference, so two instances are equal only
			// when they share one collection.
			return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public static bool operator ==(ItemValueResults first, ItemValueResults second)
		{
			return first.Equals(second);
		}
		public static bool operator !=(ItemValueResults first, ItemValueResults second)
		{
			return !first.Equals(second);
		}
		#endregion
	}
}
