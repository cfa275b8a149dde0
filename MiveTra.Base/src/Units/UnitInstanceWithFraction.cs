using System;
using System.Globalization;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// Inch shown as whole inches and a reduced fraction of 1/64 inch, for example "1 3/4",
    /// "3/8" or "-2 1/16". Parsing accepts that form and plain decimal numbers.
    /// </summary>
    public class UnitInstanceWithFraction : UnitInstance
    {
        /// <summary>
        /// Must stay a power of two, because the reducing loop only divides out factors of 2.
        /// </summary>
        private const int _Denominator = 64;

        public UnitInstanceWithFraction(UnitGroup group, string baseName, UnitPrefix prefix, int? decimalPlaces, string name, string symbol, string displayName, string displayMappingName, Unit unit)
            : base(group, baseName, prefix, decimalPlaces, name, symbol, displayName, displayMappingName, unit)
        {
        }

        public override bool FractionButtonVisible
        {
            get { return true; }
        }

        public override string ToValueString(double value, IFormatProvider provider, bool fixedPointPrecision = false)
        {
            // Works on the magnitude so that whole and remainder are never negative. For example,
            // 1.75 gives 112, so whole is 1 and numerator is 48, and the loop reduces 48/64 to
            // 3/4, giving "1 3/4".
            var sixtyFourths = (long)Math.Round(Math.Abs(value) * _Denominator, MidpointRounding.AwayFromZero);
            var whole = sixtyFourths / _Denominator;
            var numerator = sixtyFourths % _Denominator;
            var denominator = _Denominator;
            while (numerator != 0 && numerator % 2 == 0)
            {
                numerator /= 2;
                denominator /= 2;
            }

            // No sign is written when the value rounds to zero, so -0.001 prints "0", not "-0".
            var sign = value < 0 && sixtyFourths != 0 ? NumberFormatInfo.GetInstance(provider).NegativeSign : string.Empty;
            if (numerator == 0)
                return sign + whole.ToString(provider);
            var fraction = numerator.ToString(provider) + "/" + denominator.ToString(provider);
            return whole == 0 ? sign + fraction : sign + whole.ToString(provider) + " " + fraction;
        }

        public override string ToValueString(decimal value, IFormatProvider provider, bool fixedPointPrecision = false)
        {
            return ToValueString((double)value, provider, fixedPointPrecision);
        }

        public override string ToValueString(IConvertible value, string format, IFormatProvider provider)
        {
            // A null value gives an empty string; anything else is converted to double with the
            // provider and formatted as above.
            return value == null ? string.Empty : ToValueString(value.ToDouble(provider), provider);
        }

        public override double ToDouble(string text, IFormatProvider provider)
        {
            double value;
            if (!TryParse(text, provider, out value))
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is no inch value", text));
            return value;
        }

        public override decimal ToDecimal(string text, IFormatProvider provider)
        {
            // The cast from double throws OverflowException for values outside the range of
            // decimal.
            return (decimal)ToDouble(text, provider);
        }

        public override bool ValidateString(string text, IFormatProvider provider)
        {
            double value;
            return TryParse(text, provider, out value);
        }

        private static bool TryParse(string text, IFormatProvider provider, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            text = text.Trim();
            var negativeSign = NumberFormatInfo.GetInstance(provider).NegativeSign;
            // Only the provider's negative sign at the very start counts. It is removed so the
            // rest parses as a magnitude, and the sign is applied at the end.
            var negative = text.StartsWith(negativeSign, StringComparison.Ordinal);
            if (negative)
                text = text.Substring(negativeSign.Length).TrimStart();

            var slash = text.IndexOf('/');
            if (slash < 0)
            {
                if (!double.TryParse(text, NumberStyles.Float, provider, out value))
                    return false;
            }
            else
            {
                // Searches back from the slash for the space that ends the whole part: "2 1/16"
                // gives whole "2" and numerator "1". With no space, as in "3/8", space is -1, so
                // the numerator starts at 0 and whole stays 0.
                var space = text.LastIndexOf(' ', slash);
                long whole = 0;
                long numerator;
                long denominator;
                // NumberStyles.None allows only digits, so signs and other non-digits inside the
                // parts are rejected, and so is a zero denominator.
                if ((space >= 0 && !long.TryParse(text.Substring(0, space), NumberStyles.None, provider, out whole)) ||
                    !long.TryParse(text.Substring(space + 1, slash - space - 1).Trim(), NumberStyles.None, provider, out numerator) ||
                    !long.TryParse(text.Substring(slash + 1).Trim(), NumberStyles.None, provider, out denominator) ||
                    denominator == 0)
                    return false;
                // A numerator larger than the denominator is accepted: "5/4" gives 1.25.
                value = whole + (double)numerator / denominator;
            }

            if (negative)
                value = -value;
            return true;
        }
    }
}
