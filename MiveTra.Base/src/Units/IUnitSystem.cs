using System.ComponentModel;
using System.Globalization;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// IUnitSystem is a system composed of a set of units and a set of prefixes.
    /// </summary>
    public interface IUnitSystem
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="culture">The culture.</param>
        string DisplayName(CultureInfo culture);

        /// <summary>
        /// Gets the display unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="mappingName">Name of the mapping.</param>
        IUnit GetDisplayUnit(IUnit unit, string mappingName = null);
    }
}
