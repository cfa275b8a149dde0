/*
 * Converts an object of class type T to a flat byte array and back by walking its instance fields
 * through reflection. Writing recurses through nested objects and arrays and appends each
 * primitive or string, padded to the alignment, to one memory stream. Reading creates instances
 * with their parameterless constructors and fills the same fields in the same order, moving one
 * shared offset forward. Primitives may be stored in another width through MarshalAs, and byte
 * order is reversed when it differs from the host. Field lists are cached per type, and two
 * attributes control which fields are used and their order.
 */
namespace MiveTra.Base.Communication.Items
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;

    using MiveTra.Base.Logging;

    /// <summary>
    /// Reading and writing depend on the same field order and the same padding rules, so any change
    /// to one direction must be matched in the other. There is no header, length prefix or type
    /// marker in the output.
    /// </summary>
    public class ItemValueConverter<T>
        where T : class
    {
        /// <summary>
        /// Marks "no maximum": strings without a MarshalAs attribute are then written with a single
        /// trailing zero byte and read up to the first zero.
        /// </summary>
        private const Int32 _NoMaxStringLength = -1;

        /// <summary>
        /// Requested for the open generic type, not for each T.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ItemValueConverter<>));

        /// <summary>
        /// True when the requested wire order differs from the host order; every multi-byte
        /// primitive is then reversed on write and on read.
        /// </summary>
        private readonly Boolean _ChangeByteOrder;

        /// <summary>
        /// Every written value is padded with trailing zeros up to a multiple of this, and every
        /// read advances by the same padded length. It must be positive, since it is used as a
        /// divisor.
        /// </summary>
        private readonly Int32 _Alignment;

        /// <summary>
        /// Used for every string in both directions. String bytes are never reversed.
        /// </summary>
        private readonly Encoding _Encoding;

        /// <summary>
        /// Width in bytes of the slot for strings that have no MarshalAs attribute, or the sentinel
        /// above for zero-terminated strings.
        /// </summary>
        private readonly Int32 _MaxStringLength;

        /// <summary>
        /// Per-converter cache from a type, nested types included, to its ordered fields and their
        /// MarshalAs attribute, or null where a field has none.
        /// </summary>
        private readonly Dictionary<Type, IEnumerable<KeyValuePair<FieldInfo, MarshalAsAttribute>>>
            _KnownFields = new Dictionary<Type, IEnumerable<KeyValuePair<FieldInfo, MarshalAsAttribute>>>();

        public ItemValueConverter(Boolean isBigEndian = false, Int32 alignment = 1, Encoding encoding = null, Int32 maxStringLength = _NoMaxStringLength)
        {
            // On a little-endian host, isBigEndian true gives true (reverse) and false gives false
            // (keep). On a big-endian host it is the other way round.
            _ChangeByteOrder = BitConverter.IsLittleEndian == isBigEndian;
            _Alignment = alignment;
            _Encoding = encoding ?? Encoding.UTF8;
            _MaxStringLength = maxStringLength;

            if (_Logger.IsDebugEnabled)
            {
                // Logs the encoding argument as passed, so a null here still means UTF-8 is in
                // use.
                _Logger.DebugFormat("ItemValueConverter created isBigEndian {0}, alignment {1}, encoding {2}", isBigEndian, alignment, encoding);
            }
        }

        /// <summary>
        /// Throws ArgumentNullException on a null instance. An empty result is possible when T has
        /// no serializable fields.
        /// </summary>
        public Byte[] ToByteArray(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Fields are taken from the declared T, not from the runtime type of the instance, so
            // fields added by a derived runtime type are not written.
            var type = typeof(T);

            if (type.IsArray)
            {
                throw new NotSupportedException("A array is not supported");
            }

            using (var memoryStream = new MemoryStream())
            {
                this.GetBytesForStructure(memoryStream, instance, type);

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Writes the fields of one object in the cached order. It is called for the top-level
        /// instance and again for each nested object, so nested data is written inline.
        /// </summary>
        private void GetBytesForStructure(MemoryStream memoryStream, Object instance, Type type)
        {
            var fields = GetFields(type);

            foreach (var field in fields)
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("Get bytes for the field {0}", field.Key.Name);
                }

                var value = field.Key.GetValue(instance);
                var fieldType = field.Key.FieldType;

                var marshalAsAttribute = field.Value;

                this.GetBytesForField(value, fieldType, marshalAsAttribute, memoryStream);
            }
        }

        /// <summary>
        /// The checks run in this order. Arrays come first, then reference types other than string,
        /// then primitives, then string. Anything else throws NotSupportedException.
        /// </summary>
        private void GetBytesForField(Object obj, Type fieldType, MarshalAsAttribute marshalAsAttribute, MemoryStream memoryStream)
        {
            if (fieldType.IsArray)
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} has a array", fieldType);
                }

                this.GetBytesForArrayField(fieldType, obj, marshalAsAttribute, memoryStream);
            }
            else if (IsClass(fieldType))
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} is a class or a struct", fieldType);
                }

                // Recursion writes the nested object's fields in place, with no marker. The nested
                // value must be set, because reading instance fields needs a target object.
                this.GetBytesForStructure(memoryStream, obj, fieldType);
            }
            else if (fieldType.IsPrimitive)
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} is a primitive type", fieldType);
                }

                // The value is converted to the type mapped from the attribute, so the written
                // width follows that type and not the field's. A null result from the conversion
                // is treated as failure.
                if (marshalAsAttribute != null)
                {
                    var type = GetTypeForUnmanagedType(marshalAsAttribute.Value);

                    obj = Converters.TryTo(type, obj);

                    if (obj == null)
                    {
                        _Logger.ErrorFormat("Couldn't convert field {0} into a {1}", fieldType, type);
                        throw new ArgumentException("Couldn't convert field " + fieldType + " into a " + type);
                    }
                }

                // The value comes from the field itself, which holds a primitive. It can only be
                // null when a conversion above returned null, and that case has already thrown.
                var bytes = GetBytesForPrimitive(obj);

                memoryStream.Write(bytes, 0, bytes.Length);
            }
            else if (fieldType == typeof(String))
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} is a string", fieldType);
                }

                // A null string is written as an empty one, so it reads back as an empty string
                // and not null.
                var str = obj as String;

                var bytes = GetBytesForString(str, marshalAsAttribute);

                memoryStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                // Non-primitive value types such as enums, decimal or user structs reach this
                // branch.
                _Logger.ErrorFormat("The type of {0} is not supported", fieldType);
                throw new NotSupportedException("The type of " + fieldType + " is not supported");
            }
        }

        /// <summary>
        /// Only the elements are written, never the count. The reader learns the count from the
        /// array that the new instance already holds.
        /// </summary>
        private void GetBytesForArrayField(Type fieldType, Object obj, MarshalAsAttribute marshalAsAttribute, MemoryStream memoryStream)
        {
            var array = obj as Array;

            if (array == null)
            {
                _Logger.ErrorFormat("The array {0} is not initialized", fieldType);
                throw new ArgumentException("The array " + fieldType + " is not initialized");
            }

            var typeOfItems = fieldType.GetElementType();

            // GetTypeForUnmanagedType returns only primitive types or throws, so arrays of strings
            // or objects can only be written when the field has no MarshalAs attribute.
            if (marshalAsAttribute != null)
            {
                typeOfItems = GetTypeForUnmanagedType(marshalAsAttribute.ArraySubType);
            }

            this.GetBytesForArray(array, typeOfItems, memoryStream);
        }

        /// <summary>
        /// Each element is handled by its item type, not by its runtime type. Nested arrays are
        /// rejected per element, so an empty jagged array writes nothing and does not throw.
        /// </summary>
        private void GetBytesForArray(Array array, Type typeOfItems, MemoryStream memoryStream)
        {
            for (var i = 0; i < array.Length; i++)
            {
                var item = array.GetValue(i);

                if (typeOfItems.IsArray)
                {
                    _Logger.Error("A Matrix is not supported");
                    throw new NotSupportedException("A Matrix is not supported");
                }
                else if (typeOfItems.IsPrimitive)
                {
                    // The conversion also runs when the item type equals the element type, so a
                    // null result means a failed or null element.
                    var convertedItem = Converters.TryTo(typeOfItems, item);

                    if (convertedItem == null)
                    {
                        _Logger.ErrorFormat("Couldn't convert a item of a array of type {0}", typeOfItems);
                        throw new ArgumentException("Couldn't convert a item of a array of type " + typeOfItems);
                    }

                    var bytes = GetBytesForPrimitive(convertedItem);

                    memoryStream.Write(bytes, 0, bytes.Length);
                }
                else if (IsClass(typeOfItems))
                {
                    this.GetBytesForStructure(memoryStream, item, typeOfItems);
                }
                else if (typeOfItems == typeof(string))
                {
                    // Elements have no attribute of their own, so they use the converter's
                    // zero-terminated or maximum-length rule.
                    var bytes = this.GetBytesForString(item as string, null);

                    memoryStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    _Logger.ErrorFormat("The type {0} of a array is not supported", typeOfItems);
                    throw new NotSupportedException("The type " + typeOfItems + " of a array is not supported");
                }
            }
        }

        /// <summary>
        /// Maps the boxed value to its BitConverter bytes, then reverses and pads them through
        /// PrepareBytes.
        /// </summary>
        private Byte[] GetBytesForPrimitive(Object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // BitConverter writes a Boolean as one byte, so it takes a single byte before padding.
            if (obj is Boolean)
            {
                return PrepareBytes(BitConverter.GetBytes((Boolean)obj), _ChangeByteOrder);
            }

            if (obj is Byte)
            {
                return PrepareBytes(new[] { (Byte)obj }, _ChangeByteOrder);
            }

            if (obj is SByte)
            {
                // The bits are reinterpreted, so -1 is written as 0xFF.
                return PrepareBytes(new[] { unchecked((Byte)(SByte)obj) }, _ChangeByteOrder);
            }

            if (obj is Int16)
            {
                return PrepareBytes(BitConverter.GetBytes((Int16)obj), _ChangeByteOrder);
            }

            if (obj is UInt16)
            {
                return PrepareBytes(BitConverter.GetBytes((UInt16)obj), _ChangeByteOrder);
            }

            if (obj is Int32)
            {
                return PrepareBytes(BitConverter.GetBytes((Int32)obj), _ChangeByteOrder);
            }

            if (obj is UInt32)
            {
                return PrepareBytes(BitConverter.GetBytes((UInt32)obj), _ChangeByteOrder);
            }

            if (obj is Int64)
            {
                return PrepareBytes(BitConverter.GetBytes((Int64)obj), _ChangeByteOrder);
            }

            if (obj is UInt64)
            {
                return PrepareBytes(BitConverter.GetBytes((UInt64)obj), _ChangeByteOrder);
            }

            if (obj is Single)
            {
                return PrepareBytes(BitConverter.GetBytes((Single)obj), _ChangeByteOrder);
            }

            if (obj is Double)
            {
                return PrepareBytes(BitConverter.GetBytes((Double)obj), _ChangeByteOrder);
            }

            // Char, IntPtr and UIntPtr count as primitive but are not handled, so fields of those
            // types end here.
            _Logger.ErrorFormat("The type {0} is not supported", obj.GetType());
            throw new NotSupportedException("The type " + obj.GetType() + " is not supported");
        }

        /// <summary>
        /// Encodes the text and then appends zeros according to the slot rule. It throws when the
        /// encoded text does not fit.
        /// </summary>
        private Byte[] GetBytesForString(String text, MarshalAsAttribute marshalAsAttribute)
        {
            List<byte> list = _Encoding.GetBytes(text ?? String.Empty).ToList();

            Int32 diff;
            if (marshalAsAttribute != null)
            {
                // Fixed slot. With UTF-8, SizeConst 8 and "AB", two text bytes are followed by six
                // zeros. Text that fills the slot exactly gets no terminator.
                diff = marshalAsAttribute.SizeConst - list.Count;
            }
            else
            {
                if (_MaxStringLength == _NoMaxStringLength)
                {
                    // Zero terminated
                    diff = 1;
                }
                else
                {
                    // With maximum 8 and "AB", the slot is again 2 + 6 bytes, and the width stays
                    // the same whatever the text.
                    diff = _MaxStringLength - list.Count;
                }
            }

            // Only the fixed-slot and maximum-length cases can get here, when the encoded text is
            // longer than the slot.
            if (diff < 0)
            {
                _Logger.ErrorFormat("The string {0} is too long", text);
                throw new ArgumentException("The string " + text + " is too long");
            }

            list.AddRange(Enumerable.Repeat<byte>(0, diff));

            // Text bytes keep their encoded order whatever the endianness setting, and only
            // alignment padding is added.
            return PrepareBytes(list.ToArray(), false);
        }

        /// <summary>
        /// Reversing happens before padding, so the pad zeros always trail the value. With
        /// alignment 4, a 2-byte Int16 gives rest 4 - 2 = 2 and becomes 4 bytes.
        /// </summary>
        private Byte[] PrepareBytes(Byte[] bytes, Boolean changeByteOrder)
        {
            if (changeByteOrder)
            {
                bytes = bytes.Reverse().ToArray();
            }

            // When the length is already a multiple, rest equals the alignment and no padding is
            // added. With alignment 1, rest is always 1, so nothing is added.
            var rest = this._Alignment - (bytes.Length % this._Alignment);

            if (rest != 0 && rest != _Alignment)
            {
                var list = bytes.ToList();

                list.AddRange(Enumerable.Repeat<byte>(0, rest));

                return list.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Reading starts at offset 0. Any bytes left after the last field are ignored, and data
        /// that is too short makes a read past its end throw.
        /// </summary>
        public T FromByteArray(Byte[] data)
        {
            var offset = 0;

            T result = (T)FromByteArrayInternal(data, typeof(T), ref offset);

            return result;
        }

        /// <summary>
        /// Shares the offset by reference with all nested reads, so each call resumes exactly where
        /// the previous value ended.
        /// </summary>
        internal Object FromByteArrayInternal(Byte[] data, Type type, ref Int32 offset)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (type.IsArray)
            {
                _Logger.ErrorFormat("Arrays as objects are not supported");
                throw new NotSupportedException("Arrays as objects are not supported");
            }

            // T and every nested type need a parameterless constructor. Array fields must already
            // be allocated by it, since their lengths set how many elements are read.
            var result = Activator.CreateInstance(type);
            var fields = GetFields(type);

            foreach (var field in fields)
            {
                var marshalAsAttribute = field.Value;

                this.SetFieldFromByteArray(data, field.Key, result, ref offset, marshalAsAttribute);
            }

            return result;
        }

        /// <summary>
        /// Mirrors GetBytesForField branch by branch. It reads the wire form and stores it into the
        /// field of the given instance.
        /// </summary>
        private void SetFieldFromByteArray(Byte[] data, FieldInfo field, Object instance, ref Int32 offset, MarshalAsAttribute marshalAsAttribute)
        {
            if (field.FieldType.IsArray)
            {
                // The array is filled in place and its length is never taken from the data.
                var array = field.GetValue(instance) as Array;

                this.FillArrayFromByteArray(data, ref offset, array, field, marshalAsAttribute);
            }
            else if (IsClass(field.FieldType))
            {
                var fieldValue = FromByteArrayInternal(data, field.FieldType, ref offset);

                field.SetValue(instance, fieldValue);
            }
            else if (field.FieldType.IsPrimitive)
            {
                // It is possible to convert for example a int into a bool to be able to
                // represent a bool in C# as int in c++

                var type = field.FieldType;

                if (marshalAsAttribute != null)
                {
                    type = GetTypeForUnmanagedType(marshalAsAttribute.Value);
                }

                // Reads using the width of the attribute type, then converts to the field type.
                // For example, 4 bytes are read for an I4 attribute and then converted for the
                // field.
                var primitive = this.GetObjectForPrimitive(type, data, ref offset);

                primitive = Converters.TryTo(field.FieldType, primitive);

                if (primitive == null)
                {
                    _Logger.ErrorFormat("Couldn't convert field {0} into a {1}", field, field.FieldType);
                    throw new ArgumentException("Couldn't convert field " + field + " into a " + field.FieldType);
                }

                field.SetValue(instance, primitive);
            }
            else if (field.FieldType == typeof(String))
            {
                var str = this.GetString(data, marshalAsAttribute, ref offset);

                field.SetValue(instance, str);
            }
            else
            {
                _Logger.ErrorFormat("Unknown type of field {0}", field.FieldType);
                throw new NotSupportedException("Unknown type of field " + field.FieldType);
            }
        }

        private void FillArrayFromByteArray(Byte[] data, ref Int32 offset, Array array, FieldInfo field, MarshalAsAttribute marshalAsAttribute)
        {
            if (array == null)
            {
                _Logger.ErrorFormat("A array {0} must be initialized", field);
                throw new ArgumentException("A array " + field + " must be initialized");
            }

            // Bytes are read as typeOfItems and converted to elementType, so an attribute changes
            // the read width but not the type that is stored.
            var typeOfItems = field.FieldType.GetElementType();
            var elementType = typeOfItems;

            if (marshalAsAttribute != null)
            {
                typeOfItems = GetTypeForUnmanagedType(marshalAsAttribute.ArraySubType);
            }

            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Create array {0} of type {1} with {2} items", field, typeOfItems, array.Length);
            }

            // The element count comes only from the preallocated array, and this matches the
            // writer, which writes no count.
            for (var i = 0; i < array.Length; i++)
            {
                if (typeOfItems.IsPrimitive)
                {
                    var value = this.GetObjectForPrimitive(typeOfItems, data, ref offset);
                    var element = Converters.TryTo(elementType, value);

                    if (element == null)
                    {
                        throw new ArgumentException("Couldn't convert " + value + " into a " + elementType);
                    }

                    array.SetValue(element, i);
                }
                else if (IsClass(typeOfItems))
                {
                    var value = this.FromByteArrayInternal(data, typeOfItems, ref offset);

                    array.SetValue(value, i);
                }
                else if (typeOfItems == typeof(String))
                {
                    // This branch is reached only when the field has no attribute, so the string
                    // uses the converter's default rule, as on write.
                    var value = this.GetString(data, marshalAsAttribute, ref offset);

                    array.SetValue(value, i);
                }
                else
                {
                    _Logger.ErrorFormat("The type {0} of a array is not supported", typeOfItems);
                    throw new NotSupportedException("The type " + typeOfItems + " of a array is not supported");
                }
            }
        }

        /// <summary>
        /// Reads one value of the given type at the offset and moves the offset past it, padding
        /// included.
        /// </summary>
        private Object GetObjectForPrimitive(Type type, Byte[] bytes, ref Int32 offset)
        {
            Object result = null;

            if (type == typeof(Boolean))
            {
                // BitConverter reads one byte and gives true for any non-zero value.
                result = BitConverter.ToBoolean(this.ChangeByteOrder(bytes, ref offset, 1), 0);
            }
            else if (type == typeof(Byte))
            {
                // Single bytes need no reversal, so they are read directly. The offset still moves
                // by the padded length.
                result = bytes[offset];
                this.CalculateOffset(ref offset, 1);
            }
            else if (type == typeof(SByte))
            {
                result = unchecked((SByte)bytes[offset]);
                this.CalculateOffset(ref offset, 1);
            }
            else if (type == typeof(Int16))
            {
                result = BitConverter.ToInt16(this.ChangeByteOrder(bytes, ref offset, 2), 0);
            }
            else if (type == typeof(UInt16))
            {
                result = BitConverter.ToUInt16(this.ChangeByteOrder(bytes, ref offset, 2), 0);
            }
            else if (type == typeof(Int32))
            {
                result = BitConverter.ToInt32(this.ChangeByteOrder(bytes, ref offset, 4), 0);
            }
            else if (type == typeof(UInt32))
            {
                result = BitConverter.ToUInt32(this.ChangeByteOrder(bytes, ref offset, 4), 0);
            }
            else if (type == typeof(Int64))
            {
                result = BitConverter.ToInt64(this.ChangeByteOrder(bytes, ref offset, 8), 0);
            }
            else if (type == typeof(UInt64))
            {
                result = BitConverter.ToUInt64(this.ChangeByteOrder(bytes, ref offset, 8), 0);
            }
            else if (type == typeof(Single))
            {
                result = BitConverter.ToSingle(this.ChangeByteOrder(bytes, ref offset, 4), 0);
            }
            else if (type == typeof(Double))
            {
                result = BitConverter.ToDouble(this.ChangeByteOrder(bytes, ref offset, 8), 0);
            }
            else
            {
                throw new NotSupportedException("The type " + type + " is not supported");
            }

            return result;
        }

        private String GetString(Byte[] bytes, MarshalAsAttribute marshalAsAttribute, ref Int32 offset)
        {
            // The text ends at the first zero byte at or after the offset, or at the end of its
            // fixed-width slot or of the data. A fixed-width slot therefore stops at its first
            // padding byte.
            var searchLength = bytes.Length - offset;

            if (marshalAsAttribute != null)
            {
                searchLength = Math.Min(searchLength, marshalAsAttribute.SizeConst);
            }
            else if (_MaxStringLength != _NoMaxStringLength)
            {
                searchLength = Math.Min(searchLength, _MaxStringLength);
            }

            // The search covers at most searchLength bytes, so it never leaves the slot or the
            // data.
            var indexOfNullTerm = Array.IndexOf(bytes, (Byte)0, offset, searchLength);

            if (indexOfNullTerm == -1)
            {
                indexOfNullTerm = offset + searchLength;
            }

            var bytesCount = indexOfNullTerm - offset;

            if (marshalAsAttribute != null && bytesCount > marshalAsAttribute.SizeConst)
            {
                _Logger.ErrorFormat("The string at offset {0} is too long", offset);
                throw new ArgumentException("The string at offset " + offset + " is too long");
            }

            var result = this._Encoding.GetString(bytes, offset, bytesCount);

            Int32 param;
            // The advance must equal what the writer wrote. With alignment 4, "AB" that is
            // zero-terminated gives 2 + 1 = 3, padded to 4. A fixed or maximum-length slot always
            // advances by its full width.
            if (marshalAsAttribute != null)
            {
                param = (Int32)marshalAsAttribute.SizeConst;
            }
            else
            {
                if (_MaxStringLength == _NoMaxStringLength)
                {
                    // Zero terminated
                    param = bytesCount + 1;
                }
                else
                {
                    param = _MaxStringLength;
                }
            }

            this.CalculateOffset(ref offset, param);

            return result;
        }

        /// <summary>
        /// Copies byteLength bytes from the offset, reverses them when needed, and moves the offset
        /// forward. The source array is never changed.
        /// </summary>
        private Byte[] ChangeByteOrder(Byte[] bytes, ref int offset, int byteLength)
        {
            var copy = new Byte[byteLength];

            Array.Copy(bytes, offset, copy, 0, byteLength);

            if (this._ChangeByteOrder)
            {
                copy = copy.Reverse().ToArray();
            }

            this.CalculateOffset(ref offset, byteLength);

            return copy;
        }

        /// <summary>
        /// Rounds the length up to a multiple of the alignment. With alignment 4, 1 byte moves 4, 5
        /// bytes move 8 and 8 bytes move 8.
        /// </summary>
        private void CalculateOffset(ref Int32 offset, Int32 bytesLength)
        {
            var rest = this._Alignment - (bytesLength % this._Alignment);

            if (rest != 0 && rest != _Alignment)
            {
                offset += bytesLength + rest;
            }
            else
            {
                offset += bytesLength;
            }
        }

        /// <summary>
        /// Collects the instance fields along the base-type chain, ending at a type with no base.
        /// By default the base fields come first. A type marked with the prefer-derived attribute
        /// puts its own fields before its base's fields.
        /// </summary>
        internal static void GetFieldsRecursive(List<FieldInfo> listOfFields, Type type)
        {
            var parent = type.BaseType;

            var inheritParent = false;

            if (parent != null)
            {
                // Only this type's own attribute is checked. Each base applies its own attribute,
                // or lack of one, to its part of the chain.
                inheritParent = type.GetCustomAttributes(typeof(ItemValueConverterPreferDerivedDataAttribute), false).Any();

                if (!inheritParent)
                {
                    GetFieldsRecursive(listOfFields, parent);
                }
            }

            // The declaring-type filter keeps each level from adding fields that another level of
            // the recursion already adds. Ignored fields are neither written nor read, so on read
            // they keep the value the constructor gave them.
            listOfFields.AddRange(
                type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.GetField)
                    .Where(f => f.DeclaringType == type)
                    .Where(f => f.GetCustomAttributes(typeof(ItemValueConverterIgnoreAttribute), false).Any() == false));

            if (parent != null)
            {
                if (inheritParent)
                {
                    GetFieldsRecursive(listOfFields, parent);
                }
            }
        }

        /// <summary>
        /// Resolves the fields of a type once per converter and then serves them from the cache.
        /// Lookup and insertion run under a lock on the cache, so concurrent calls on one converter
        /// share it.
        /// </summary>
        private IEnumerable<KeyValuePair<FieldInfo, MarshalAsAttribute>> GetFields(Type type)
        {
            lock (this._KnownFields)
            {
                if (this._KnownFields.ContainsKey(type))
                {
                    return this._KnownFields[type];
                }

                var list = new List<FieldInfo>();

                GetFieldsRecursive(list, type);

                // Each field is paired with its MarshalAs attribute, or null when it has none, and
                // iterating the result gives the field order used for the wire.
                var dict = list.Select(f => new Tuple<FieldInfo, MarshalAsAttribute>(f, GetMarshalAs(f)))
                               .ToDictionary(f => f.Item1, e => e.Item2);

                this._KnownFields.Add(type, dict);

                return dict;
            }
        }

        /// <summary>
        /// Returns null when the field has no MarshalAs attribute, and callers take null as "use
        /// the field's own type".
        /// </summary>
        private static MarshalAsAttribute GetMarshalAs(FieldInfo fieldInfo)
        {
            return fieldInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false).FirstOrDefault() as MarshalAsAttribute;
        }

        /// <summary>
        /// Maps the supported unmanaged types to managed primitives. Any other value, including
        /// string or struct kinds, throws ArgumentOutOfRangeException.
        /// </summary>
        internal static Type GetTypeForUnmanagedType(UnmanagedType unmanagedType)
        {
            switch (unmanagedType)
            {
                case UnmanagedType.Bool:
                    return typeof(bool);

                case UnmanagedType.U1:
                    return typeof(byte);

                case UnmanagedType.I1:
                    return typeof(sbyte);

                case UnmanagedType.U2:
                    return typeof(ushort);

                case UnmanagedType.I2:
                    return typeof(short);

                case UnmanagedType.U4:
                    return typeof(uint);

                case UnmanagedType.I4:
                    return typeof(int);

                case UnmanagedType.U8:
                    return typeof(ulong);

                case UnmanagedType.I8:
                    return typeof(long);

                case UnmanagedType.R4:
                    return typeof(float);

                case UnmanagedType.R8:
                    return typeof(double);

                default:
                    {
                        _Logger.ErrorFormat("Unknown unmanagedType {0}", unmanagedType);
                        throw new ArgumentOutOfRangeException("unmanagedType");
                    }
            }
        }

        /// <summary>
        /// True only for reference types other than string and arrays. Decimal and other value
        /// types give false, so they never take the nested-object path.
        /// </summary>
        internal static Boolean IsClass(Type type)
        {
            return type != typeof(decimal) && type != typeof(String) && type.IsArray == false && type.IsClass;
        }
    }

    /// <summary>
    /// Placed on a class, it makes that class's own fields come before the fields of its base. It
    /// is not inherited by derived classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited=false)]
    public sealed class ItemValueConverterPreferDerivedDataAttribute : Attribute
    {
    }

    /// <summary>
    /// Excludes a field from writing and reading. The field then takes no space in the byte layout.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class ItemValueConverterIgnoreAttribute : Attribute
    {
    }
}
