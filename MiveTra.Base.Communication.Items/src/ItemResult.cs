using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Encapsulate the result of an item access (e.g. read/write/create/browse)
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    public struct ItemResult
    {
        /// <summary>
        /// The item related to this result.
        /// </summary>
        private readonly Item _Item;

        /// <summary>
        /// Text description of the error.
        /// </summary>
        private readonly string _ErrorText;

        /// <summary>
        /// Identifier of the error.
        /// </summary>
        private readonly ResultCode _ErrorCode;

        /// <summary>
        /// Constructor of ItemResult (for success).
        /// </summary>
        /// <param name="item">Item to set the result with success.</param>
        public ItemResult(Item item)
        {
            // Success is 0, so HasError is false for results built with this constructor.
            _ErrorCode = ResultCode.Success;
            _ErrorText = null;
            _Item = item;
        }

        /// <summary>
        /// Constructor of ItemResult (for error)
        /// </summary>
        /// <param name="item">The item with the access error.</param>
        /// <param name="errorCode">Identifier of the error.</param>
        /// <param name="errorText">Text description of the error.</param>
        public ItemResult(Item item, ResultCode errorCode, string errorText)
        {
            // The code is stored as given. Only negative codes count as errors, so passing Success
            // or any non-negative value yields a result without error.
            _ErrorCode = errorCode;
            _ErrorText = errorText;
            _Item = item;
        }

        /// <summary>
        /// Returns, whether a provider error occurred (true) or the item access was successfull (false).
        /// </summary>
        public bool HasError
        {
            // Every failure code in ResultCode is negative, which is why a sign test is enough. A
            // default ItemResult has code 0 and so reports no error.
            get { return ErrorCode < 0; }
        }

        /// <summary>
        /// Returns (if a error occurred) the item, where the error happend. In other case the <see cref="Item"/> is null.
        /// </summary>
        public Item Item
        {
            get { return _Item; }
        }

        /// <summary>
        /// Returns (if a error occurred) a text, which describes the error. In other case the <see cref="ErrorText"/> is null. 
        /// </summary>
        public string ErrorText
        {
            get { return _ErrorText; }
        }

        /// <summary>
        /// Returns (if a error occurred) identifier of the error. <see cref="HasError"/>
        /// </summary>
        public ResultCode ErrorCode
        {
            get { return _ErrorCode; }
        }

        /// <summary>
        /// Method ToString overwritten for simple output while debugging.
        /// </summary>
        /// <returns>String to write together with class name into debug window.</returns>
        public override string ToString()
        {
            // This returns null for success results, which shows up as an empty line inside
            // ItemResults.ToString.
            return ErrorText;
        }

        /// <summary>
        /// Compares the ItemResult with another by comparing all fields.
        /// </summary>
        /// <param name="obj">The second value to compare.</param>
        /// <returns>True, if the compared data members have the same values.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ItemResult))
                return false;

            ItemResult second = (ItemResult) obj;

            // A null text equals only another null text, so a null text never matches an empty
            // string.
            if (_ErrorText != null)
            {
                if (!_ErrorText.Equals(second._ErrorText))
                    return false;
            }
            else if (second._ErrorText != null)
                return false;

            if (_ErrorCode != second._ErrorCode)
                return false;

            if (_Item != null)
            {
                // Items are compared through Item.Equals, so two results for different Item
                // instances are equal only if Item defines value equality.
                if (!_Item.Equals(second._Item))
                    return false;
            }
            else if (second._Item != null)
                return false;
            
            return true;
        }

        /// <summary>
        /// Returns the hashcode created from data members.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            // The XOR mix uses -1 for null fields so that it matches Equals: equal results always
            // hash the same.
            int hash = _ErrorCode.GetHashCode();

            hash = hash ^ (_ErrorText == null ? -1 : _ErrorText.GetHashCode());
            hash = hash ^ (_Item == null ? -1 : _Item.GetHashCode());
            
            return hash;
        }

        /// <summary>
        /// Implements equal comparison for ItemResult.
        /// </summary>
        /// <param name="first">First ItemResult value compare.</param>
        /// <param name="second">Second ItemResult value compare.</param>
        /// <returns>True, if first and second are equal.</returns>
        public static bool operator ==(ItemResult first, ItemResult second)
        {
            return first.Equals(second);
        }

        /// <summary>
        /// Implements not equal comparison for ItemResult.
        /// </summary>
        /// <param name="first">First ItemResult value compare.</param>
        /// <param name="second">Second ItemResult value compare.</param>
        /// <returns>True, if first and second are not equal.</returns>
        public static bool operator !=(ItemResult first, ItemResult second)
        {
            return !first.Equals(second);
        }
    }
}
