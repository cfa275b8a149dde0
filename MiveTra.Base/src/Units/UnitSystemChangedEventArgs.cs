/*
 * Event data for a unit system change, holding the previous and the new system, both fixed at
 * construction.
 */
using System;

namespace MiveTra.Base.Units
{
	public class UnitSystemChangedEventArgs : EventArgs
	{
		public UnitSystemChangedEventArgs(IUnitSystem oldSystem, IUnitSystem newSystem)
		{
			this.OldSystem = oldSystem;
			this.NewSystem = newSystem;
		}

		public IUnitSystem OldSystem { get; private set; }

		public IUnitSystem NewSystem { get; private set; }
	}
}
