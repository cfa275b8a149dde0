/*
 * Converts arbitrary objects to primitive values and strings through two families of methods: the
 * TryTo methods return null when a value cannot be converted, and the To methods throw instead.
 * Each per-type method tries three steps in order. A string input goes to the string extension
 * method of the same name. An IConvertible input is converted with the invariant culture. Any
 * other object has its ToString text handed to the string extension method. TryTo(Type, object)
 * picks a converter from the cached Type fields, and for any other destination can rebuild a
 * struct from a byte array through unmanaged memory.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace MiveTra.Base
{

    /// <summary>
    /// Serveral extension methods for conversion from a string to primitive types.
    /// </summary>
    public static class Converters
    {
        #region Types

        /// <summary>
        /// Types are cached once so TryTo can pick a converter by comparing Type objects. Only
        /// these fourteen types are dispatched, so a nullable destination such as
        /// Nullable&lt;Int32&gt; matches none of them.
        /// </summary>
        private static readonly Type _BooleanType = typeof(bool);
        private static readonly Type _ByteType = typeof(byte);
        private static readonly Type _SByteType = typeof(sbyte);
        private static readonly Type _Int16Type = typeof(Int16);
        private static readonly Type _UInt16Type = typeof(UInt16);
        private static readonly Type _Int32Type = typeof(Int32);
        private static readonly Type _UInt32Type = typeof(UInt32);
        private static readonly Type _Int64Type = typeof(Int64);
        private static readonly Type _UInt64Type = typeof(UInt64);
        private static readonly Type _SingleType = typeof(Single);
        private static readonly Type _DoubleType = typeof(Double);
        private static readonly Type _DecimalType = typeof(Decimal);
        private static readonly Type _CharType = typeof(Char);
        private static readonly Type _StringType = typeof(String);
        #endregion


        /// <summary>
        /// Generic form of TryTo for a value type; null if the value cannot be converted.
        /// </summary>
        public static T? TryTo<T>(Object value) where T : struct
        {
            // The non-generic result comes back boxed, and this cast unboxes it into T?, with null
            // passing through unchanged. For example, TryTo<Int32>(3.7) yields 4, because the
            // Double value is rounded by its IConvertible conversion.
            return (T?)TryTo(typeof(T), value);
        }

        /// <summary>
        /// Returns a boxed value of destinationType. It returns null for a null value, for a value
        /// that cannot be converted, or for a destination that is neither dispatched below nor a
        /// struct that can be filled from a byte array.
        /// </summary>
        public static object TryTo(Type destinationType, Object value)
        {
            if (value == null) return null;

            // Each branch returns whatever its typed converter returns, so a failed conversion
            // here comes back as null and never falls through to the byte array case. A byte array
            // aimed at Int32, for instance, never reaches the marshaling branch.
            if (destinationType == _BooleanType) return TryToBoolean(value);
            else if (destinationType == _ByteType) return TryToByte(value);
            else if (destinationType == _SByteType) return TryToSByte(value);
            else if (destinationType == _Int16Type) return TryToInt16(value);
            else if (destinationType == _UInt16Type) return TryToUInt16(value);
            else if (destinationType == _Int32Type) return TryToInt32(value);
            else if (destinationType == _UInt32Type) return TryToUInt32(value);
            else if (destinationType == _Int64Type) return TryToInt64(value);
            else if (destinationType == _UInt64Type) return TryToUInt64(value);
            else if (destinationType == _SingleType) return TryToSingle(value);
            else if (destinationType == _DoubleType) return TryToDouble(value);
            else if (destinationType == _DecimalType) return TryToDecimal(value);
            else if (destinationType == _CharType) return TryToChar(value);
            else if (destinationType == _StringType) return TryToString(value);

            // Any destination not listed above is treated as a type whose layout can be filled
            // from raw bytes. Values that are not byte arrays give null.
            byte[] aByteArray = value as byte[];
            if (aByteArray != null)
            {
                try
                {
                    // Marshal.SizeOf throws for types it cannot size, and the empty catch below
                    // turns that exception into a null result.
                    Int32 structSize = Marshal.SizeOf(destinationType);
                    // Extra bytes are ignored: with a 10-byte array and an 8-byte struct, only the
                    // first 8 bytes are copied. An array shorter than the struct yields null.
                    if (aByteArray.Length >= structSize)
                    {
                        // The bytes are staged in unmanaged memory so PtrToStructure can build a
                        // new boxed instance of destinationType from them. The buffer is released
                        // before the instance is returned.
                        IntPtr ptr = Marshal.AllocHGlobal(structSize);
                        Marshal.Copy(aByteArray, 0, ptr, structSize);
                        object obj = Marshal.PtrToStructure(ptr, destinationType);
                        Marshal.FreeHGlobal(ptr);
                        return obj;
                    }
                }
                catch(System.Exception)
                {
                }
            }

            return null;
        } 
        /// <summary>
        /// Returns null for null input or when any step throws, because the catch swallows every
        /// exception. A boxed Int32 goes through IConvertible: 0 gives false and any nonzero value
        /// gives true.
        /// </summary>
        public static Nullable<Boolean> TryToBoolean(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            // Strings are tested first because a string is also IConvertible, and this keeps them
            // on the string extension method rather than the IConvertible path.
            if (s != null) return s.TryToBoolean();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToBoolean(CultureInfo.InvariantCulture);

                // Reached only for objects that do not implement IConvertible; their ToString text
                // is parsed as a last attempt.
                s = value.ToString();
                return s.TryToBoolean();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Values outside -128..127 make the IConvertible call throw OverflowException. The
        /// exception is caught, so TryToSByte(200) returns null.
        /// </summary>
        public static Nullable<SByte> TryToSByte(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToSByte();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToSByte(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToSByte();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Negative or oversized numbers overflow inside the try block, so TryToByte(-1) and
        /// TryToByte(300) both return null, while 255 converts.
        /// </summary>
        public static Nullable<Byte> TryToByte(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToByte();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToByte(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToByte();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Floating-point inputs are rounded to the nearest integer, with ties going to the even
        /// one: 2.5 gives 2 and 3.5 gives 4. An out-of-range value such as 40000 returns null.
        /// </summary>
        public static Nullable<Int16> TryToInt16(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToInt16();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToInt16(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToInt16();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Any negative number is out of range, so TryToUInt16(-1) returns null, while 65535
        /// converts.
        /// </summary>
        public static Nullable<UInt16> TryToUInt16(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToUInt16();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToUInt16(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToUInt16();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// A boxed Boolean converts through IConvertible, so true gives 1 and false gives 0. A
        /// double such as 3.7 rounds to 4.
        /// </summary>
        public static Nullable<Int32> TryToInt32(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToInt32();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToInt32(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToInt32();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Values above UInt32.MaxValue or below zero overflow and return null; a Single or Double
        /// is rounded first, so 2.5 gives 2.
        /// </summary>
        public static Nullable<UInt32> TryToUInt32(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToUInt32();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToUInt32(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToUInt32();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Types whose IConvertible rejects the target return null here. DateTime, for example,
        /// throws InvalidCastException from ToInt64.
        /// </summary>
        public static Nullable<Int64> TryToInt64(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToInt64();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToInt64(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToInt64();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// A negative Int64 such as -5 overflows and returns null instead of wrapping around to a
        /// large unsigned value.
        /// </summary>
        public static Nullable<UInt64> TryToUInt64(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToUInt64();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToUInt64(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToUInt64();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Narrowing a Double does not throw, so a value beyond Single's range, such as 1e300,
        /// becomes positive infinity rather than null.
        /// </summary>
        public static Nullable<Single> TryToSingle(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToSingle();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToSingle(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToSingle();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// A Decimal input converts with possible loss of precision. A Char input makes
        /// IConvertible throw InvalidCastException, which yields null.
        /// </summary>
        public static Nullable<Double> TryToDouble(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToDouble();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToDouble(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToDouble();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Inputs outside Decimal's range, including Double NaN and infinities, throw
        /// OverflowException and yield null.
        /// </summary>
        public static Nullable<Decimal> TryToDecimal(Object value)
        {
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToDecimal();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToDecimal(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToDecimal();
            }
            catch { }

            return null;
        }
        public static Nullable<Char> TryToChar(Object value)
        {
            // The numeric test runs first, so TryToChar(65) returns null rather than 'A'. Byte,
            // SByte and Decimal are not in this list and still reach IConvertible, so (byte)65
            // gives 'A', while a Decimal ends in a caught InvalidCastException and returns null.
            if (value is Int16 || value is Int32 || value is Int64 ||
                value is UInt16 || value is UInt32 || value is UInt64 ||
                value is Single || value is Double)
                return null;

            // A boxed Boolean unboxes into Nullable<Boolean>, so true maps to '1' and false to '0'
            // before IConvertible is reached, whose ToChar throws for Boolean.
            Nullable<Boolean> nullableBool = value as Nullable<Boolean>;
            if (nullableBool != null)
                return (Boolean)nullableBool ? '1' : '0';

            // This check can follow the casts because null matches none of the type tests, and the
            // as-cast yields an empty nullable for it.
            if (value == null)
                return null;

            string s = value as string;
            if (s != null) return s.TryToChar();

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToChar(CultureInfo.InvariantCulture);

                s = value.ToString();
                return s.TryToChar();
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Booleans become Boolean.TrueString or Boolean.FalseString. IConvertible values are
        /// formatted with the invariant culture, so 3.5 gives "3.5" whatever the current culture.
        /// Other objects return their own ToString text.
        /// </summary>
        public static String TryToString(Object value)
        {
            if (value == null)
                return null;

            Nullable<Boolean> nullableBool = value as Nullable<Boolean>;
            if (nullableBool != null)
                return (Boolean)nullableBool ? Boolean.TrueString : Boolean.FalseString;

            string s = value as string;
            if (s != null) return s; // nothing to do here

            IConvertible iConvertible = value as IConvertible;
            try
            {
                if (iConvertible != null)
                    return iConvertible.ToString(CultureInfo.InvariantCulture);

                // An exception from either formatting call is caught and produces null.
                return value.ToString();
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Throwing counterpart of TryToBoolean with the same three-step order. A null value raises
        /// ArgumentNullException, and conversion exceptions propagate to the caller; ToBoolean on a
        /// boxed 5 returns true.
        /// </summary>
        public static Boolean ToBoolean(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToBoolean();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToBoolean(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToBoolean();
        }
        /// <summary>
        /// Out-of-range input throws: ToSByte(200) raises OverflowException where TryToSByte(200)
        /// returns null.
        /// </summary>
        public static SByte ToSByte(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToSByte();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToSByte(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToSByte();
        }
        /// <summary>
        /// ToByte(-1) and ToByte(256) throw OverflowException from the IConvertible call.
        /// </summary>
        public static Byte ToByte(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToByte();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToByte(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToByte();
        }
        /// <summary>
        /// Rounding matches TryToInt16, so ToInt16(2.5) returns 2, but 40000 throws
        /// OverflowException instead of giving null.
        /// </summary>
        public static Int16 ToInt16(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToInt16();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToInt16(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToInt16();
        }
        /// <summary>
        /// A negative input throws OverflowException.
        /// </summary>
        public static UInt16 ToUInt16(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToUInt16();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToUInt16(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToUInt16();
        }
        /// <summary>
        /// A DateTime input throws InvalidCastException from its IConvertible implementation.
        /// </summary>
        public static Int32 ToInt32(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToInt32();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToInt32(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToInt32();
        }
        /// <summary>
        /// Any failure in the three steps propagates, whether an overflow from IConvertible or an
        /// exception from the string extension method.
        /// </summary>
        public static UInt32 ToUInt32(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToUInt32();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToUInt32(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToUInt32();
        }
        /// <summary>
        /// ToInt64 on a Double rounds to the nearest integer, with ties going to the even one, so
        /// 7.5 gives 8.
        /// </summary>
        public static Int64 ToInt64(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToInt64();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToInt64(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToInt64();
        }
        /// <summary>
        /// ToUInt64(-1L) throws OverflowException; there is no wraparound.
        /// </summary>
        public static UInt64 ToUInt64(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToUInt64();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToUInt64(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToUInt64();
        }
        /// <summary>
        /// As with TryToSingle, a Double too large for Single becomes infinity rather than
        /// throwing.
        /// </summary>
        public static Single ToSingle(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToSingle();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToSingle(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToSingle();
        }
        public static Double ToDouble(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToDouble();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToDouble(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToDouble();
        }
        /// <summary>
        /// NaN and infinite doubles throw OverflowException because Decimal cannot represent them.
        /// </summary>
        public static Decimal ToDecimal(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            string s = value as string;
            if (s != null) return s.ToDecimal();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToDecimal(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToDecimal();
        }
        /// <summary>
        /// Unlike the other To methods, this one also rejects some non-null inputs before
        /// conversion: it throws ArgumentException for the listed numeric types, so ToChar(65)
        /// throws. A Boolean maps to '1' or '0'.
        /// </summary>
        public static Char ToChar(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (value is Int16 || value is Int32 || value is Int64 ||
                value is UInt16 || value is UInt32 || value is UInt64 ||
                value is Single || value is Double)
                throw new ArgumentException("value cannot be converted to a character");

            Nullable<Boolean> nullableBool = value as Nullable<Boolean>;
            if (nullableBool != null)
                return (Boolean)nullableBool ? '1' : '0';


            string s = value as string;
            if (s != null) return s.ToChar();

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToChar(CultureInfo.InvariantCulture);

            s = value.ToString();
            return s.ToChar();
        }
        /// <summary>
        /// Static and taking a parameter, so it does not override Object.ToString and is called as
        /// Converters.ToString(value). It formats exactly as TryToString does, but throws for null
        /// and lets formatting exceptions propagate.
        /// </summary>
        public static String ToString(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            Nullable<Boolean> nullableBool = value as Nullable<Boolean>;
            if (nullableBool != null)
                return (Boolean)nullableBool ? Boolean.TrueString : Boolean.FalseString;

            string s = value as string;
            if (s != null) return s; // nothing to do

            IConvertible iConvertible = value as IConvertible;
            if (iConvertible != null)
                return iConvertible.ToString(CultureInfo.InvariantCulture);

            return value.ToString();
        }

    }
}
