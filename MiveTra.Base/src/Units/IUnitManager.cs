using System;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// Interface to unit management
    /// </summary>
    public interface IUnitManager
    {
        /// <summary>
        /// Gets the current system.
        /// </summary>
        IUnitSystem CurrentSystem { get; }

        /// <summary>
        /// Gets the available systems.
        /// </summary>
        /// <value>The available systems.</value>
        System.Collections.Generic.IEnumerable<IUnitSystem> AvailableSystems { get; }

        /// <summary>
        /// Switches the unit system.
        /// </summary>
        /// <param name="unitSystem">The unit system.</param>
        void SwitchUnitSystem(IUnitSystem unitSystem);

        /// <summary>
        /// This event is called when an unit was switched.
        /// </summary>
        event EventHandler<UnitSystemChangedEventArgs> SystemChanged;
    }
}
