/*
 * Converts strings to booleans, integral types, float, double, decimal, char and string, always
 * with the invariant culture. Two families exist: the TryTo* methods return null for null or
 * unparsable text, and the To* methods throw instead. The dispatchers TryTo(Type, string) and
 * To<T> compare the requested type against the cached Type fields and forward to the matching
 * per-type method. Before parsing, the float, double and decimal methods accept a single comma or
 * dot as the decimal separator and rewrite it to a dot, so "1,5" and "1.5" give the same value.
 * Boolean text may be "true" or "false" in any casing, or any Int64, where nonzero means true.
 */
namespace MiveTra.Base
{
  using System;
  using System.Globalization;

  public static class ConverterExtensions
  {
    /// <summary>
    /// Separator the invariant culture understands; a separator found in the text is rewritten to
    /// this before parsing.
    /// </summary>
    private const char _DecimalSeparator = '.';

    /// <summary>
    /// Either character counts as a decimal separator, and at most one of them may appear in total,
    /// so grouped text such as "1,000.5" is rejected.
    /// </summary>
    private static readonly char[] _DecimalSeparators = new char[] {',', '.'};

    /// <summary>
    /// Type objects cached for the reference comparisons in TryTo(Type, string) and To&lt;T&gt;.
    /// </summary>
    private static readonly Type _BooleanType = typeof (bool);

    private static readonly Type _ByteType = typeof (byte);

    private static readonly Type _SByteType = typeof (sbyte);

    private static readonly Type _Int16Type = typeof (Int16);

    private static readonly Type _UInt16Type = typeof (UInt16);

    private static readonly Type _Int32Type = typeof (Int32);

    private static readonly Type _UInt32Type = typeof (UInt32);

    private static readonly Type _Int64Type = typeof (Int64);

    private static readonly Type _UInt64Type = typeof (UInt64);

    private static readonly Type _SingleType = typeof (float);

    private static readonly Type _DoubleType = typeof (double);

    private static readonly Type _DecimalType = typeof (decimal);

    private static readonly Type _CharType = typeof (char);

    private static readonly Type _StringType = typeof (string);

    /// <summary>
    /// Generic form of TryTo for a value type; null if the value cannot be converted.
    /// </summary>
    public static T? TryTo<T>(this string text) where T : struct
    {
      // TryTo returns a boxed value of exactly T or null, and either one unboxes to T?. A T that
      // TryTo does not support therefore yields null rather than an error.
      return (T?)TryTo(typeof(T), text);
    }

    /// <summary>
    /// Matching is on the exact Type, so nullable targets such as int? are unsupported and fall
    /// through to null, just as null text does. A string target returns the text unchanged.
    /// </summary>
    public static object TryTo(Type destinationType, string text)
    {
      if (text == null)
      {
        return null;
      }
      if (destinationType == _BooleanType)
      {
        return ConverterExtensions.TryToBoolean(text);
      }
      if (destinationType == _ByteType)
      {
        return ConverterExtensions.TryToByte(text);
      }
      if (destinationType == _SByteType)
      {
        return ConverterExtensions.TryToSByte(text);
      }
      if (destinationType == _Int16Type)
      {
        return ConverterExtensions.TryToInt16(text);
      }
      if (destinationType == _UInt16Type)
      {
        return ConverterExtensions.TryToUInt16(text);
      }
      if (destinationType == _Int32Type)
      {
        return ConverterExtensions.TryToInt32(text);
      }
      if (destinationType == _UInt32Type)
      {
        return ConverterExtensions.TryToUInt32(text);
      }
      if (destinationType == _Int64Type)
      {
        return ConverterExtensions.TryToInt64(text);
      }
      if (destinationType == _UInt64Type)
      {
        return ConverterExtensions.TryToUInt64(text);
      }
      if (destinationType == _SingleType)
      {
        return ConverterExtensions.TryToSingle(text);
      }
      if (destinationType == _DoubleType)
      {
        return ConverterExtensions.TryToDouble(text);
      }
      if (destinationType == _DecimalType)
      {
        return ConverterExtensions.TryToDecimal(text);
      }
      if (destinationType == _CharType)
      {
        return ConverterExtensions.TryToChar(text);
      }
      if (destinationType == _StringType)
      {
        return ConverterExtensions.TryToString(text);
      }
      return null;
    }

    public static bool? TryToBoolean(this string text)
    {
      if (text == null)
      {
        return null;
      }

      // The comparison is ordinal and case-insensitive but allows no padding. " true" misses both
      // literals and goes on to the Int64 attempt below.
      if (string.Compare(text, Boolean.FalseString, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return false;
      }
      if (string.Compare(text, Boolean.TrueString, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return true;
      }

      // Integer fallback: "2" and "-1" give true, and "0" gives false. "1.0" gives null, because
      // the Integer style has no decimal point, and so does text outside the Int64 range.
      var number = text.TryToInt64();
      if (number != null)
      {
        return number.GetValueOrDefault() != 0;
      }
      return null;
    }

    public static sbyte? TryToSByte(this string text)
    {
      if (text == null)
      {
        return null;
      }
      sbyte number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      // The Integer style allows surrounding whitespace and a leading sign only, with no
      // separators or hex. Out-of-range text such as "200" for sbyte fails and yields null.
      if (!sbyte.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static byte? TryToByte(this string text)
    {
      if (text == null)
      {
        return null;
      }
      byte number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!byte.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Int16? TryToInt16(this string text)
    {
      if (text == null)
      {
        return null;
      }
      Int16 number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!Int16.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static UInt16? TryToUInt16(this string text)
    {
      if (text == null)
      {
        return null;
      }
      UInt16 number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!UInt16.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Int32? TryToInt32(this string text)
    {
      if (text == null)
      {
        return null;
      }
      Int32 number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!Int32.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static UInt32? TryToUInt32(this string text)
    {
      if (text == null)
      {
        return null;
      }
      UInt32 number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!UInt32.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Int64? TryToInt64(this string text)
    {
      if (text == null)
      {
        return null;
      }
      Int64 number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!Int64.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static UInt64? TryToUInt64(this string text)
    {
      if (text == null)
      {
        return null;
      }
      UInt64 number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      if (!UInt64.TryParse(text, NumberStyles.Integer, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Single? TryToSingle(this string text)
    {
      if (text == null)
      {
        return null;
      }
      Single number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      { // beseitigt die verschiedenen falschen Nachkommastellentrenner
        // iFirst and iLast are both -1 when no separator is present, are equal when there is
        // exactly one, and differ when there are two or more.
        int iFirst = text.IndexOfAny(_DecimalSeparators);
        int iLast = text.LastIndexOfAny(_DecimalSeparators);
        // Two or more separators are rejected outright; for example "1.234,5" gives null instead
        // of a guessed value.
        if (iFirst != iLast)
        {
          return null;
        }
        // A single comma is swapped for the dot, so "3,14" becomes "3.14". A lone dot is left as
        // it is.
        if ((iFirst >= 0) && (text[iFirst] != _DecimalSeparator))
        {
          text = text.Substring(0, iFirst) + _DecimalSeparator + text.Substring(iFirst + 1);
        }
      }
      // The Float style allows surrounding whitespace, a leading sign, a decimal point and an
      // exponent, but no group separators; "1e3" parses to 1000.
      if (!Single.TryParse(text, NumberStyles.Float, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Double? TryToDouble(this string text)
    {
      if (text == null)
      {
        return null;
      }
      Double number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      { // beseitigt die verschiedenen falschen Nachkommastellentrenner
        // The separator handling works as in TryToSingle: more than one separator gives null, and
        // a single comma becomes a dot.
        int iFirst = text.IndexOfAny(_DecimalSeparators);
        int iLast = text.LastIndexOfAny(_DecimalSeparators);
        if (iFirst != iLast)
        {
          return null;
        }
        if ((iFirst >= 0) && (text[iFirst] != _DecimalSeparator))
        {
          text = text.Substring(0, iFirst) + _DecimalSeparator + text.Substring(iFirst + 1);
        }
      }
      if (!Double.TryParse(text, NumberStyles.Float, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Decimal? TryToDecimal(this string text)
    {
      if (text == null)
      {
        return null;
      }
      Decimal number;
      CultureInfo culture = CultureInfo.InvariantCulture;
      { // beseitigt die verschiedenen falschen Nachkommastellentrenner
        // The separator handling works as in TryToSingle, so "0,1" parses to exactly 0.1 as a
        // decimal.
        int iFirst = text.IndexOfAny(_DecimalSeparators);
        int iLast = text.LastIndexOfAny(_DecimalSeparators);
        if (iFirst != iLast)
        {
          return null;
        }
        if ((iFirst >= 0) && (text[iFirst] != _DecimalSeparator))
        {
          text = text.Substring(0, iFirst) + _DecimalSeparator + text.Substring(iFirst + 1);
        }
      }
      // Text outside the decimal range, such as "1e30", fails here and yields null.
      if (!Decimal.TryParse(text, NumberStyles.Float, culture, out number))
      {
        return null;
      }
      return number;
    }

    public static Char? TryToChar(this string text)
    {
      if (text == null)
      {
        return null;
      }
      // A one-character string yields that character.
      if (text.Length == 1)
      {
        return text[0];
      }
      // Empty text maps to a space rather than null; text of two or more characters gives null.
      if (text.Length == 0)
      {
        return ' ';
      }
      return null;
    }

    /// <summary>
    /// Identity conversion; null text passes through as null.
    /// </summary>
    public static String TryToString(this string text)
    {
      return text;
    }

    /// <summary>
    /// Throwing counterpart of TryTo&lt;T&gt;. The cast through object is needed because a concrete
    /// value such as bool cannot be converted straight to the type parameter T. Parse errors
    /// propagate from the called To* method, and an unsupported T ends in InvalidCastException.
    /// </summary>
    public static T To<T>(this string text) where T : struct
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      if (typeof (T) == _BooleanType)
      {
        return (T)(object)text.ToBoolean();
      }

      if (typeof (T) == _ByteType)
      {
        return (T)(object)text.ToByte();
      }
      if (typeof (T) == _SByteType)
      {
        return (T)(object)text.ToSByte();
      }

      if (typeof (T) == _Int16Type)
      {
        return (T)(object)text.ToInt16();
      }
      if (typeof (T) == _UInt16Type)
      {
        return (T)(object)text.ToUInt16();
      }

      if (typeof (T) == _Int32Type)
      {
        return (T)(object)text.ToInt32();
      }
      if (typeof(T) == _UInt32Type)
      {
        return (T) (object) text.ToUInt32();
      }

      if (typeof (T) == _Int64Type)
      {
        return (T)(object)text.ToInt64();
      }
      if (typeof (T) == _UInt64Type)
      {
        return (T)(object)text.ToUInt64();
      }

      if (typeof (T) == _SingleType)
      {
        return (T)(object)text.ToSingle();
      }
      if (typeof (T) == _DoubleType)
      {
        return (T)(object)text.ToDouble();
      }
      if (typeof (T) == _DecimalType)
      {
        return (T)(object)text.ToDecimal();
      }

      if (typeof (T) == _CharType)
      {
        return (T)(object)text.ToChar();
      }
      throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Type {0} is not supported.", typeof (T)));
    }

    public static bool ToBoolean(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }

      if (string.Compare(text, Boolean.FalseString, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return false;
      }
      if (string.Compare(text, Boolean.TrueString, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return true;
      }

      // Text that is neither boolean literal nor an Int64 makes Int64.Parse throw FormatException
      // or OverflowException, whereas TryToBoolean returns null.
      long number = text.ToInt64();
      return (number != 0);
    }

    public static sbyte ToSByte(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      // Parse throws FormatException for malformed text and OverflowException for out-of-range
      // text, for example "128" for sbyte.
      return sbyte.Parse(text, NumberStyles.Integer, culture);
    }

    public static byte ToByte(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return byte.Parse(text, NumberStyles.Integer, culture);
    }

    public static Int16 ToInt16(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return Int16.Parse(text, NumberStyles.Integer, culture);
    }

    public static UInt16 ToUInt16(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return UInt16.Parse(text, NumberStyles.Integer, culture);
    }

    public static Int32 ToInt32(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return Int32.Parse(text, NumberStyles.Integer, culture);
    }

    public static UInt32 ToUInt32(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return UInt32.Parse(text, NumberStyles.Integer, culture);
    }

    public static Int64 ToInt64(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return Int64.Parse(text, NumberStyles.Integer, culture);
    }

    public static UInt64 ToUInt64(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      return UInt64.Parse(text, NumberStyles.Integer, culture);
    }

    public static Single ToSingle(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      { // beseitigt die verschiedenen falschen Nachkommastellentrenner
        int iFirst = text.IndexOfAny(_DecimalSeparators);
        int iLast = text.LastIndexOfAny(_DecimalSeparators);
        // More than one separator throws ArgumentOutOfRangeException, while other malformed text
        // reaches Parse and throws FormatException.
        if (iFirst != iLast)
        {
          throw new ArgumentOutOfRangeException("text");
        }
        if ((iFirst >= 0) && (text[iFirst] != _DecimalSeparator))
        {
          text = text.Substring(0, iFirst) + _DecimalSeparator + text.Substring(iFirst + 1);
        }
      }
      return Single.Parse(text, NumberStyles.Float, culture);
    }

    public static Double ToDouble(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      { // beseitigt die verschiedenen falschen Nachkommastellentrenner
        // The separator check and comma rewrite work as in ToSingle, including the
        // ArgumentOutOfRangeException for several separators.
        int iFirst = text.IndexOfAny(_DecimalSeparators);
        int iLast = text.LastIndexOfAny(_DecimalSeparators);
        if (iFirst != iLast)
        {
          throw new ArgumentOutOfRangeException("text");
        }
        if ((iFirst >= 0) && (text[iFirst] != _DecimalSeparator))
        {
          text = text.Substring(0, iFirst) + _DecimalSeparator + text.Substring(iFirst + 1);
        }
      }
      return Double.Parse(text, NumberStyles.Float, culture);
    }

    public static Decimal ToDecimal(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      CultureInfo culture = CultureInfo.InvariantCulture;
      { // beseitigt die verschiedenen falschen Nachkommastellentrenner
        // The separator check and comma rewrite work as in ToSingle.
        int iFirst = text.IndexOfAny(_DecimalSeparators);
        int iLast = text.LastIndexOfAny(_DecimalSeparators);
        if (iFirst != iLast)
        {
          throw new ArgumentOutOfRangeException("text");
        }
        if ((iFirst >= 0) && (text[iFirst] != _DecimalSeparator))
        {
          text = text.Substring(0, iFirst) + _DecimalSeparator + text.Substring(iFirst + 1);
        }
      }
      return Decimal.Parse(text, NumberStyles.Float, culture);
    }

    public static Char ToChar(this string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }
      if (text.Length == 1)
      {
        return text[0];
      }
      if (text.Length == 0)
      {
        return ' ';
      }
      // Text of two or more characters cannot be reduced to one character, so it throws.
      throw new ArgumentException("text cannot be converted to a character");
    }
  }
}
