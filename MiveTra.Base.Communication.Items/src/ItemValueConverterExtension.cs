using System;
using System.Text;

namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// this is a helperclass the convert a ItemValueResult into a the type T
    /// </summary>
    public static class ItemValueConverterExtension
    {
        /// <summary>
        /// Converts a ItemValueResult into a the type T
        /// </summary>
        /// <typeparam name="T">The return type. The fields will be filled by the Bytes of the ItemValueResult</typeparam>
        /// <param name="itemValueResult">Type of ItemValueResult</param>
        /// <param name="isBigEndian">Should the bytes represent a big endian or little encoding?</param>
        /// <param name="alignment">The alignment of fields</param>
        /// <param name="encoding">Specifies the encoding of the string. The default is ASCII</param>
        /// <param name="maxStringLength">The maximal string length. It is need for serialization deserialization of a string. The default value is 81</param>
        /// <returns></returns>
        public static T ConvertToInstance< T>(
            this ItemValueResult itemValueResult,
            bool isBigEndian = false,
            int alignment = 1,
            Encoding encoding = null,
            int maxStringLength = 81)
            where T : class
        {
            // Only raw byte values can be converted; any other value type, including null, is
            // rejected.
            var bytes = itemValueResult.Value as byte[];
            if (bytes == null)
            {
                throw new ArgumentException("The value is not a byte array", nameof(itemValueResult));
            }

            // No symbol check happens here; the caller's endianness, alignment and string length
            // must match the controller, and a new converter is built on every call.
            var converter = new ItemValueConverter<T>(isBigEndian, alignment, encoding, maxStringLength);
            return converter.FromByteArray(bytes);
        }
    }
}
