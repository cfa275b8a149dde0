/*
 * Describes a unit whose value conversions are done by a function supplied at construction rather
 * than by fixed factors. Display text comes from ShortName, or from Prefix joined to Base. Values
 * are formatted with DecimalPlaces when it is set, and with Converters otherwise. Clones share the
 * same converter, and equality looks only at a subset of the properties.
 */
using System;

namespace MiveTra.Base.Units
{
	public class CustomUnit : IUnit, ICloneable, IEquatable<IUnit>
	{
		/// <summary>
		/// The delegate takes (value, source unit, target unit), and both conversion directions
		/// route through it.
		/// </summary>
		private readonly Func<double, IUnit, IUnit, double> _CustomConverter;

		public CustomUnit(Func<double, IUnit, IUnit, double> customConverter)
		{
			_CustomConverter = customConverter;
		}

		public string ShortName { get; set; }

		public object CustomGroup { get; set; }

		public object CustomUnitType { get; set; }

		public UnitGroup Group { get; set; }

		public string Base { get; set; }

		public UnitPrefix Prefix { get; set; }

		public int? DecimalPlaces { get; set; }

		public string Name { get; set; }

		public string DisplayMappingName { get; set; }

		public bool FractionButtonVisible { get; set; }

		public string ToShortName(IFormatProvider provider)
		{
			return ShortName;
		}

		/// <summary>
		/// When Prefix isn't None, the enum value's text is put directly in front of Base, with no
		/// separator.
		/// </summary>
		public string ToLongName(IFormatProvider provider)
		{
			if (Prefix == UnitPrefix.None)
				return Base;
			else
				return Prefix + Base;
		}

		/// <summary>
		/// When fixedPointPrecision is true, DecimalPlaces = 3 builds "0.000", so 2.5 becomes
		/// "2.500"; when false it builds "0.###", giving "2.5".
		/// </summary>
		public string ToValueString(double value, IFormatProvider provider, bool fixedPointPrecision)
		{
			if (DecimalPlaces.HasValue)
			{
				// Zero or negative decimal places mean the value is rounded to a whole number.
				if (DecimalPlaces.Value <= 0)
					return value.ToString("0", provider);

				string format = "0." + string.Empty.PadRight(DecimalPlaces.Value, fixedPointPrecision ? '0' : '#');
				return value.ToString(format, provider);
			}
			else
				return Converters.ToString(value);
		}

		/// <summary>
		/// Works the same way as the double overload, but for decimal values.
		/// </summary>
		public string ToValueString(decimal value, IFormatProvider provider, bool fixedPointPrecision)
		{
			if (DecimalPlaces.HasValue)
			{
				if (DecimalPlaces.Value <= 0)
					return value.ToString("0", provider);

				string format = "0." + string.Empty.PadRight(DecimalPlaces.Value, fixedPointPrecision ? '0' : '#');
				return value.ToString(format, provider);
			}
			else
				return Converters.ToString(value);
		}

		public string ToValueString(IConvertible value, string format, IFormatProvider provider)
		{
			return UnitInstance.ToValueStringInternal(value, format, provider, this);
		}

		/// <summary>
		/// The provider argument is ignored, and parsing is left to Converters.
		/// </summary>
		public double ToDouble(string text, IFormatProvider provider)
		{
			return Converters.ToDouble(text);
		}

		public decimal ToDecimal(string text, IFormatProvider provider)
		{
			return Converters.ToDecimal(text);
		}

		/// <summary>
		/// Text counts as valid only when Converters.TryTo&lt;double&gt; gives a non-null result.
		/// </summary>
		public bool ValidateString(string text, IFormatProvider provider)
		{
			return Converters.TryTo<double>(text) != null;
		}

		/// <summary>
		/// The converter and all other properties carry over, and only DecimalPlaces differs.
		/// </summary>
		public IUnit CloneWithDifferentDecimalPlaces(int? decimalPlaces)
		{
			var clone = (CustomUnit)Clone();
			clone.DecimalPlaces = decimalPlaces;
			return clone;
		}

		public double CustomConvertTo(double fromValue, IUnit toUnit)
		{
			return _CustomConverter(fromValue, this, toUnit);
		}

		/// <summary>
		/// Arguments are swapped so the delegate still receives (value, source, target), with this
		/// unit as the target.
		/// </summary>
		public double CustomConvertFrom(double fromValue, IUnit fromUnit)
		{
			return _CustomConverter(fromValue, fromUnit, this);
		}

		public override string ToString()
		{
			return ShortName;
		}

		/// <summary>
		/// The copy is shallow: the delegate and the CustomGroup and CustomUnitType objects are
		/// shared with the original.
		/// </summary>
		public object Clone()
		{
			return new CustomUnit(_CustomConverter)
			{
				Base = Base,
				DecimalPlaces = DecimalPlaces,
				DisplayMappingName = DisplayMappingName,
				Group = Group,
				CustomGroup = CustomGroup,
				Name = Name,
				Prefix = Prefix,
				ShortName = ShortName,
				FractionButtonVisible = FractionButtonVisible,
				CustomUnitType = CustomUnitType
			};
		}

		/// <summary>
		/// ShortName, CustomGroup, CustomUnitType and FractionButtonVisible are not compared, and
		/// strings are matched ordinally, so case differences count.
		/// </summary>
		public bool Equals(IUnit other)
		{
			if (other == null)
				return false;

			if (!string.Equals(this.Name, other.Name, StringComparison.Ordinal))
				return false;

			if (!string.Equals(this.Base, other.Base, StringComparison.Ordinal))
				return false;

			if (this.DecimalPlaces != other.DecimalPlaces)
				return false;

			if (!string.Equals(this.DisplayMappingName, other.DisplayMappingName, StringComparison.Ordinal))
				return false;

			if (this.Group != other.Group)
				return false;

			if (this.Prefix != other.Prefix)
				return false;

			return true;
		}
	}
}
