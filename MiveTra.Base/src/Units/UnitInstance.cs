/*
 * Holds the fixed data of one unit and uses it to format, parse and convert numbers. Formatting
 * turns DecimalPlaces into a custom pattern through GetFormat, or, for caller formats, adds it as
 * the precision in ToValueStringInternal. Parsing and validation all use the same number styles.
 * Conversions need both sides to carry an enumeration value and pass through UnitConverter.
 * Equality and hashing use the descriptive fields only, and clones are shallow copies that differ
 * only in decimal places.
 */
using System;
using System.Globalization;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// A unit of the <see cref="Unit"/> enumeration, as <see cref="UnitEnumHelper.ToIUnit"/> creates it.
    /// Values are formatted and parsed with the given format provider; ToShortName gives the symbol
    /// and ToLongName the (not localised) display name.
    /// </summary>
    public class UnitInstance : IUnit, ICloneable, IEquatable<IUnit>
    {
        /// <summary>
        /// The symbol and display name are not part of Equals or GetHashCode, so units that differ
        /// only in these compare equal.
        /// </summary>
        private readonly string _Symbol;
        private readonly string _DisplayName;

        public UnitInstance(UnitGroup group, string baseName, UnitPrefix prefix, int? decimalPlaces, string name, string symbol, string displayName, string displayMappingName, Unit unit)
        {
            Group = group;
            Base = baseName;
            Prefix = prefix;
            DecimalPlaces = decimalPlaces;
            Name = name;
            _Symbol = symbol;
            _DisplayName = displayName;
            DisplayMappingName = displayMappingName;
            UnitEnum = unit;
        }

        public UnitGroup Group { get; private set; }

        public string Base { get; private set; }

        public UnitPrefix Prefix { get; private set; }

        /// <summary>
        /// Set only by the constructor, or on a fresh clone by CloneWithDifferentDecimalPlaces, so
        /// an existing instance never changes.
        /// </summary>
        public int? DecimalPlaces { get; private set; }

        public string Name { get; private set; }

        public string DisplayMappingName { get; private set; }

        /// <summary>
        /// Gets the enumeration value of the unit.
        /// </summary>
        public Unit? UnitEnum { get; private set; }

        public virtual bool FractionButtonVisible
        {
            // Always false in this class; derived classes can override it.
            get { return false; }
        }

        /// <summary>
        /// The provider is ignored; the same symbol is returned for every culture.
        /// </summary>
        public string ToShortName(IFormatProvider provider)
        {
            return _Symbol;
        }

        public string ToLongName(IFormatProvider provider)
        {
            return _DisplayName;
        }

        /// <summary>
        /// With decimal places, at most that many are shown (or exactly that many with
        /// fixedPointPrecision); without, the value is shown in full.
        /// </summary>
        public virtual string ToValueString(double value, IFormatProvider provider, bool fixedPointPrecision = false)
        {
            // With DecimalPlaces 2, 3.14159 gives "3.14" and 3 gives "3"; with
            // fixedPointPrecision, 3 gives "3.00".
            return value.ToString(GetFormat(fixedPointPrecision), provider);
        }

        public virtual string ToValueString(decimal value, IFormatProvider provider, bool fixedPointPrecision = false)
        {
            return value.ToString(GetFormat(fixedPointPrecision), provider);
        }

        public virtual string ToValueString(IConvertible value, string format, IFormatProvider provider)
        {
            return ToValueStringInternal(value, format, provider, this);
        }

        public virtual double ToDouble(string text, IFormatProvider provider)
        {
            // Allows sign, exponent, decimal point, surrounding whitespace and group separators,
            // so "1,234.5" parses under an English culture; bad text throws.
            return double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, provider);
        }

        public virtual decimal ToDecimal(string text, IFormatProvider provider)
        {
            return decimal.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, provider);
        }

        public virtual bool ValidateString(string text, IFormatProvider provider)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, provider, out value);
        }

        public IUnit CloneWithDifferentDecimalPlaces(int? decimalPlaces)
        {
            // The copy is shallow, and only its DecimalPlaces is replaced, so the original keeps
            // its own value.
            var clone = (UnitInstance)Clone();
            clone.DecimalPlaces = decimalPlaces;
            return clone;
        }

        /// <summary>
        /// Converts through <see cref="UnitConverter"/>; toUnit must be a unit of the enumeration too.
        /// </summary>
        public double CustomConvertTo(double fromValue, IUnit toUnit)
        {
            var to = toUnit as UnitInstance;
            // Both units must carry an enumeration value; other IUnit implementations, or
            // instances without one, throw NotImplementedException.
            if (!UnitEnum.HasValue || to == null || !to.UnitEnum.HasValue)
                throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from {0} to {1} is not implemented!", Name, toUnit != null ? toUnit.Name : null));
            return UnitConverter.ConvertTo(fromValue, UnitEnum.Value, to.UnitEnum.Value);
        }

        /// <summary>
        /// Converts through <see cref="UnitConverter"/>; fromUnit must be a unit of the enumeration too.
        /// </summary>
        public double CustomConvertFrom(double fromValue, IUnit fromUnit)
        {
            var from = fromUnit as UnitInstance;
            if (from == null)
                throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from {0} to {1} is not implemented!", fromUnit != null ? fromUnit.Name : null, Name));
            // Swaps the roles so the checks of CustomConvertTo apply to fromUnit as well.
            return from.CustomConvertTo(fromValue, this);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public bool Equals(IUnit other)
        {
            if (other == null)
                return false;

            // Accepts any IUnit, not only UnitInstance; UnitEnum is not compared.
            return string.Equals(Name, other.Name, StringComparison.Ordinal) &&
                   string.Equals(Base, other.Base, StringComparison.Ordinal) &&
                   DecimalPlaces == other.DecimalPlaces &&
                   string.Equals(DisplayMappingName, other.DisplayMappingName, StringComparison.Ordinal) &&
                   Group == other.Group &&
                   Prefix == other.Prefix;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IUnit);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same fields as Equals, with null strings hashed as empty, so equal
                // units hash alike; unchecked lets the multiplications wrap instead of throwing.
                var hash = (Name ?? string.Empty).GetHashCode();
                hash = hash * 31 + (Base ?? string.Empty).GetHashCode();
                hash = hash * 31 + DecimalPlaces.GetHashCode();
                hash = hash * 31 + (DisplayMappingName ?? string.Empty).GetHashCode();
                hash = hash * 31 + (int)Group;
                return hash * 31 + (int)Prefix;
            }
        }

        public override string ToString()
        {
            return _Symbol;
        }

        /// <summary>
        /// Formats value with format and provider. A standard format without precision (such as
        /// "F" or "N") gets the decimal places of the unit; an empty format shows the value with
        /// the unit's decimal places.
        /// </summary>
        internal static string ToValueStringInternal(IConvertible value, string format, IFormatProvider provider, IUnit unit)
        {
            if (value == null)
                return string.Empty;

            if (string.IsNullOrEmpty(format))
            {
                if (unit != null && unit.DecimalPlaces.HasValue)
                    return unit.ToValueString(value.ToDouble(provider), provider);
                return value.ToString(provider);
            }

            // A one-letter format gains the unit's precision: "F" with DecimalPlaces 3 becomes
            // "F3", and "N" with -1 becomes "N0". "F2" is two characters long and is left
            // unchanged.
            if (format.Length == 1 && char.IsLetter(format[0]) && unit != null && unit.DecimalPlaces.HasValue)
                format += Math.Max(0, unit.DecimalPlaces.Value).ToString(CultureInfo.InvariantCulture);

            var formattable = value as IFormattable;
            // A value that is not IFormattable ignores the format and uses only the provider.
            return formattable != null ? formattable.ToString(format, provider) : value.ToString(provider);
        }

        private string GetFormat(bool fixedPointPrecision)
        {
            // A null format makes ToString use the general format, which shows the value in full.
            if (!DecimalPlaces.HasValue)
                return null;
            // Zero or negative places round to a whole number, so 12.7 gives "13".
            if (DecimalPlaces.Value <= 0)
                return "0";
            // DecimalPlaces 3 gives "0.###", or "0.000" with fixedPointPrecision.
            return "0." + string.Empty.PadRight(DecimalPlaces.Value, fixedPointPrecision ? '0' : '#');
        }
    }
}
