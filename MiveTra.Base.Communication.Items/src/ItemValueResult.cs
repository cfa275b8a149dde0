using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Encapsulate the result of an item read access with value, quality and timestamp.
    /// This is independent of the provider, so the same result is returned even for different providers.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    public struct ItemValueResult
    {
        /// <summary>
        /// Value of the item. 
        /// </summary>
        private readonly object _Value;

        /// <summary>
        /// Item access error description.
        /// </summary>
        private readonly ItemResult _Result;
        
        /// <summary>
        /// Quality of the item value.
        /// </summary>
        private readonly DataQuality? _Quality;     
        
        /// <summary>
        /// Timestamp of the item value.
        /// </summary>
        private readonly DateTime? _Timestamp;
           
        /// <summary>
        /// Constructer of ItemValueResult which contains value, quality and timestamp.
        /// </summary>
        /// <param name="value">Value of the item.</param>
        /// <param name="quality">Quality of the item value.</param>
        /// <param name="timestamp">Timestamp of the item value.</param>
        /// <param name="result">Item access error description.</param>
        public ItemValueResult(object value, DataQuality? quality, DateTime? timestamp, ItemResult result)
        {
            _Value = value;
            _Quality = quality;
            _Timestamp = timestamp;
            _Result = result;
        }

        /// <summary>
        /// Returns the results of a item access (e.g. Read).
        /// </summary>
        public ItemResult Result
        {
            get { return _Result; }
        }

        /// <returns>True, if access has an error. Use <see cref="Result"/> to find out what's the reason.</returns>
        public bool HasError
        {
            get { return Result.HasError; }
        }

        /// <summary>
        /// Returns the accessed item.
        /// </summary>
        public Item Item
        {
            get { return Result.Item; }
        }

   
        /// <summary>
        /// Returns the value of the read item.
        /// </summary>
        public T ValueTo<T>() where T : struct
        {
            // This parses the value's string form. A null value throws here, and the result
            // depends on the To<T> extension accepting that text.
            return _Value.ToString().To<T>();
        }

        /// <summary>
        /// Returns the value of the read item. If error occured or value is null, default value = null is returned.
        /// </summary>
        public T? TryValueTo<T>() where T : struct
        {
            // Unlike ValueTo, this passes the raw object and returns null instead of throwing.
            return Converters.TryTo<T>(_Value);
        }

        /// <summary>
        /// Returns the value of the read item. If error occured or value is null, null is returned.
        /// </summary>
        public T[] TryValueToArray<T>() where T : struct
        {
            // Only an exact T[] instance succeeds. Any other array or collection type gives null
            // rather than being converted.
            return Value as T[];
        }

        /// <summary>
        /// Returns the value of the read item. If error occured or value is null, null is returned.
        /// </summary>
        public string TryValueToString()
        {
            if (Value == null)
                return null;

            // This uses the value's own ToString, which may be culture-dependent for numbers and
            // dates.
            return Value.ToString();
        }

        /// <summary>
        /// Returns the value of the read item. If error occured or value is null, null is returned.
        /// </summary>
        public string[] TryValueToStringArray()
        {
            return Value as string[];
        }

        /// <summary>
        /// Quality of the item value.
        /// </summary>
        public DataQuality? Quality
        {
            get { return _Quality; }
        }

        /// <summary>
        /// Value of the item. Is null, if error occured or value is null.
        /// </summary>
        public object Value
        {
            get { return _Value; }
        }
        
        /// <summary>
        /// Timestamp of the item value.
        /// </summary>
        public DateTime? Timestamp
        {
            get { return _Timestamp; }
        }

        /// <summary>
        /// Method ToString overwritten for simple output while debugging.
        /// </summary>
        /// <returns>String to write together with class name into debug window.</returns>
        public override string ToString()
        {
            // Null fields print as empty strings, so output keeps the same layout whether or not
            // values are present.
            return string.Format(CultureInfo.InvariantCulture, "Quality: {0} Value: {1} Timestamp: {2} Result: {3}", _Quality == null ? "" : _Quality.ToString(), _Value == null ? "" : _Value.ToString(), _Timestamp == null ? "" : _Timestamp.ToString(), _Result.ToString());
        }

        /// <summary>
        /// Compares the ItemValueResult with another by comparing all fields.
        /// </summary>
        /// <param name="obj">The second value to compare.</param>
        /// <returns>True, if the compared data members have the same values.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ItemValueResult))
                return false;

            ItemValueResult second = (ItemValueResult) obj;

            if (_Quality != null)
            {
                if (!_Quality.Equals(second._Quality))
                    return false;
            }
            else if (second._Quality != null)
                return false;

            if (_Value != null)
            {
                // Boxed values compare by their runtime type, so an int 1 and a long 1 are not
                // equal.
                if (!_Value.Equals(second._Value))
                    return false;
            }
            else if (second._Value != null)
                return false;

            if (_Timestamp != null)
            {
                if (!_Timestamp.Equals(second._Timestamp))
                    return false;
            }
            else if (second._Timestamp != null)
                return false;

            // The nested result is compared last, which lets cheaper field mismatches return
            // first.
            return _Result.Equals(second._Result);
        }

        /// <summary>
        /// Returns the hashcode created from data members.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            int hash = _Result.GetHashCode();

            hash = hash ^ (_Quality == null ? -1 : _Quality.GetHashCode());
            // Null members contribute -1, which keeps the hash in line with the null handling in
            // Equals.
            hash = hash ^ (_Value == null ? -1 : _Value.GetHashCode());
            hash = hash ^ (_Timestamp == null ? -1 : _Timestamp.GetHashCode());

            return hash;
        }

        /// <summary>
        /// Implements equal comparison for ItemValueResult.
        /// </summary>
        /// <param name="first">First ItemValueResult value compare.</param>
        /// <param name="second">Second ItemValueResult value compare.</param>
        /// <returns>True, if first and second are equal.</returns>
        public static bool operator ==(ItemValueResult first, ItemValueResult second)
        {
            return first.Equals(second);
        }

        /// <summary>
        /// Implements not equal comparison for ItemValueResult.
        /// </summary>
        /// <param name="first">First ItemValueResult value compare.</param>
        /// <param name="second">Second ItemValueResult value compare.</param>
        /// <returns>True, if first and second are not equal.</returns>
        public static bool operator !=(ItemValueResult first, ItemValueResult second)
        {
            return !first.Equals(second);
        }
    }
}
