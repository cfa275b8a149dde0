using System;
using System.Text;

using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// This class collect all results from the creation process of the ItemValueConverter
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ItemValueCheckerResult<T> where T : class
    {
        private const int _NoMaxStringLength = -1;

        private readonly ILogger _Logger;
        private readonly bool _IsLittleEndian;
        /// <summary>
        /// Always overwritten by the constructor; the initializer only documents the default.
        /// </summary>
        private readonly int _Alignment = 1;
        private string _ErrorText;
        /// <summary>
        /// -1 means no string field without MarshalAs was seen; it is still passed to the converter
        /// as is.
        /// </summary>
        private int _MaxStringLength = _NoMaxStringLength;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="isLittleEndian"></param>
        /// <param name="alignment"></param>
        internal ItemValueCheckerResult(ILogger logger, bool isLittleEndian, int alignment)
        {
            this._Logger = logger;
            this._IsLittleEndian = isLittleEndian;
            this._Alignment = alignment;
        }

        /// <summary>
        /// Was the check successful?
        /// </summary>
        public bool Success => string.IsNullOrEmpty(this.ErrorText);

        /// <summary>
        /// The error of the current of the creation process
        /// </summary>
        public string ErrorText
        {
            get { return this._ErrorText; }
            internal set
            {
                // Setting a value also logs it at error level, so each failure is logged once,
                // where it is detected.
                this._ErrorText = value;
                this._Logger.Error(value);
            }
        }
        
        /// <summary>
        /// The maximal string length of all string fields
        /// </summary>
        internal int MaximalStringLength
        {
            get { return this._MaxStringLength; }
            set { this._MaxStringLength = value; }
        }

        /// <summary>
        /// Create a converter
        /// </summary>
        /// <param name="encoding">The encoding of the strings. If it is null it uses the default ASCII encoding</param>
        /// <returns>The converter to convert a instance of T from and into a byte array</returns>
        public ItemValueConverter<T> CreateConverter(Encoding encoding = null)
        {
            if (this.Success)
            {
                // The converter takes big endian, the controller reports little endian, hence the
                // negation.
                bool isBigEndian = !this._IsLittleEndian;
                this._Logger.Debug("Create ItemValueConverter");
                // The encoding may be null; the converter then chooses its own.
                return new ItemValueConverter<T>(isBigEndian, this._Alignment, encoding, this._MaxStringLength);
            }

            this._Logger.ErrorFormat("Couldn't access the Converter. Reason: {0}", this.ErrorText);
            throw new InvalidOperationException("Couldn't access the Converter. Reason: " + this.ErrorText);
        }
    }
}
