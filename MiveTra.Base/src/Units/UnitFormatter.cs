using System;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// Class with helper methods for formatting values with units.
    /// </summary>
    public class UnitFormatter : IFormattable
    {
        private readonly IUnitManager _UnitManager;
        private readonly IConvertible _Value;
        private readonly IUnit _ReferenceUnit;

        /// <summary>
        /// Creates a new instance of UnitFormatter class.
        /// </summary>
        /// <param name="value">The numeric value.</param>
        public UnitFormatter(IConvertible value)
            : this(value, null, null)
        { }

        /// <summary>
        /// Creates a new instance of UnitFormatter class.
        /// </summary>
        /// <param name="value">The numeric value.</param>
        /// <param name="unitManager">The unit manager with the current set of units.</param>
        public UnitFormatter(IConvertible value, IUnitManager unitManager)
            : this(value, unitManager, null)
        { }

        /// <summary>
        /// Creates a new instance of UnitFormatter class.
        /// </summary>
        /// <param name="value">The numeric value.</param>
        /// <param name="referenceUnit">The numeric value is given in this unit.</param>
        public UnitFormatter(IConvertible value, IUnit referenceUnit)
            : this(value, null, referenceUnit)
        { }

        /// <summary>
        /// Creates a new instance of UnitFormatter class.
        /// </summary>
        /// <param name="value">The numeric value.</param>
        /// <param name="unitManager">The unit manager with the current set of units.</param>
        /// <param name="referenceUnit">The numeric value is given in this unit.</param>
        public UnitFormatter(IConvertible value, IUnitManager unitManager, IUnit referenceUnit)
        {
            _UnitManager = unitManager;
            _Value = value;
            _ReferenceUnit = referenceUnit;
        }

        /// <summary>
        /// Converts the numeric value of this instance to its equivalent string representation using the specified format and culture-specific format information.
        /// </summary>
        /// <param name="format">Format string determines the reference unit of the value and is passed to the unit converter to define the number of decimal places to be displayed.</param>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Without a unit in the format and no reference unit, the value is formatted by its
            // own ToString. The rest of the format string is ignored in that case.
            string restFormatString;
            var refUnit = GetReferenceUnitFromFormat(format, out restFormatString);

            if (refUnit == null)
                return _Value.ToString(formatProvider);

            var value = _Value;
            var displayUnit = refUnit;
            // Without a unit manager, the reference unit is also used for display and no
            // conversion takes place.
            if (_UnitManager != null)
            {
                displayUnit = _UnitManager.CurrentSystem.GetDisplayUnit(refUnit);
                if (!Equals(displayUnit, refUnit))
                {
                    // The value is converted only when the units differ. Otherwise the original
                    // IConvertible is passed through with its own type.
                    value = UnitConverter.ConvertTo(Converters.ToDouble(value), refUnit, displayUnit);
                }
            }

            // The display unit formats the value with whatever remained after the unit name and
            // the precision were removed.
            return displayUnit.ToValueString(value, restFormatString, formatProvider);
        }

        /// <summary>
        /// Parses formats of the form UnitName[!precision][:numericFormat], matching the unit name
        /// case-insensitively. For example, "LengthMillimeter!2:F" gives precision "2" and rest
        /// "F". "LengthMeter:N1" gives rest "N1", and "LengthMeter!3" gives precision 3 and an
        /// empty rest.
        /// </summary>
        private IUnit GetReferenceUnitFromFormat(string format, out string restFormatString)
        {
            restFormatString = format;
           
            // A null or empty format falls back to the unit given to the constructor, with no
            // precision.
            if (string.IsNullOrEmpty(format))
                return _ReferenceUnit;

            // Enum names are tried in enum value order, and the first one the format starts with
            // wins. A name that is a prefix of another name is matched before the longer one
            // whenever it comes earlier in that order.
            foreach (Unit u in Enum.GetValues(typeof(Unit)))
            {
                var uName = Enum.GetName(typeof(Unit), u);
                var index = format.IndexOf(uName, StringComparison.OrdinalIgnoreCase);
                // The name must stand at the very start of the format. A unit name found later in
                // the string does not count.
                if (index == 0)
                {
                    var precision = default(int?);
                    var restAfterUnit = format.Substring(uName.Length);

                    index = restAfterUnit.IndexOf("!", StringComparison.OrdinalIgnoreCase);
                    if (index == 0)
                    {
                        // The colon is searched after the "!". An index above zero ends the
                        // precision digits, and the numeric format starts after it.
                        index = restAfterUnit.IndexOf(":", StringComparison.OrdinalIgnoreCase);

                        var precisionAsString = restAfterUnit.Substring(1);
                        if (index > 0)
                        {
                            precisionAsString = restAfterUnit.Substring(1, index - 1);
                            restAfterUnit = restAfterUnit.Substring(index + 1);
                        }
                        else
                        {
                            // With no colon, everything after "!" is taken as the precision, and
                            // no numeric format remains.
                            restAfterUnit = string.Empty;
                        }

                        precision = Converters.TryToInt32(precisionAsString);
                    }
                    else
                    {
                        // With no "!", only a colon directly after the unit name is removed. Any
                        // other text is passed on unchanged as the numeric format.
                        index = restAfterUnit.IndexOf(":", StringComparison.OrdinalIgnoreCase);
                        if (index == 0)
                        {
                            restAfterUnit = restAfterUnit.Substring(1);
                        }
                    }
                    
                    restFormatString = restAfterUnit;

                    // The precision is attached to the unit instance returned here, so each format
                    // call gets a unit carrying its own precision.
                    return UnitEnumHelper.ToIUnit(u, precision);
                }
            }

            // A format that starts with no unit name keeps the constructor's unit and is passed on
            // whole as the numeric format.
            return _ReferenceUnit;
        }
    }
}
