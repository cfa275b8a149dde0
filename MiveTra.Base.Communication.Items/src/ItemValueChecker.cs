/*
 * Checks whether a C# class's fields match the symbol tree that a provider's browser reports for a
 * communication item, and returns an ItemValueCheckerResult that can later build an
 * ItemValueConverter. The public entry points browse the item for its child descriptions, byte
 * order and alignment, then hand them to the internal check. That check walks the class's fields
 * in the order GetFieldsRecursive gives, alongside the descriptions, sharing one running index.
 * Primitives and strings consume one description each, nested classes consume one whose children
 * are checked recursively, and arrays consume a count that depends on their length and element
 * kind. The first mismatch is written to the result's ErrorText, which ends the walk; descriptions
 * left unconsumed at the end also fail the check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using MiveTra.Base.Communication.Items.Browse;
using MiveTra.Base.Communication.Items.Provider;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// This is a helper for building a instance of the ItemValueConverter class
    /// It check if the symbol information and instance are valid for building a ItemValueConverter class
    /// </summary>
    public static class ItemValueChecker
    {
        #region Fields

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ItemValueChecker));

        /// <summary>
        /// Sentinel for "no string length recorded yet", with the same value as the one in
        /// ItemValueCheckerResult, so the first string field without MarshalAs can set the length.
        /// </summary>
        private const int _NoMaxStringLength = -1;

        #endregion

        #region Public

        /// <summary>
        /// Checks the symbols of the given type T with the given symbol information from hosting communicationItem and creates a converter  for it.
        /// The given Type needs to be a definiation of all fields in the right order with the right type.
        /// For strings the attribute MarshalAsAttribute with UnmanagedType.ByValTStr is needed.
        /// </summary>
        /// <typeparam name="T">The Type wich should represent the complete structure of the item specified by communicationItem.</typeparam>
        /// <param name="communicationItem">The communications item</param>
        /// <returns>A object which contanis the result of the creation process</returns>
        public static ItemValueCheckerResult<T> CheckSymbols<T>(Item communicationItem) where T : class
        {
            if (communicationItem == null)
            {
                throw new ArgumentNullException("communicationItem");
            }
            // Item1 holds the item's child descriptions, Item2 the byte order and Item3 the
            // alignment, all read from one browse.
            var descriptionItems = GetItemDescriptions(communicationItem);
            var itemDescriptions = descriptionItems.Item1;
            var isLittleEndian = descriptionItems.Item2;
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("ItemValueConverter created for {0}", communicationItem);
            }
            // No instance is passed, so the internal check builds one with
            // Activator.CreateInstance; arrays then have to be created by T's constructor, or the
            // array check fails.
            var result = CheckSymbolsInternal<T>(itemDescriptions, isLittleEndian, descriptionItems.Item3);
            return result;
        }

        /// <summary>
        /// Checks the symbols of the given type T with the given symbol information from hosting communicationItem and creates a converter  for it.
        /// </summary>
        /// <typeparam name="T">The Type wich should represent the complete structure of the item specified by communicationItem.</typeparam>
        /// <param name="communicationItem">The communications item</param>
        /// <param name="instance">A fully initialized instance of T</param>
        /// <returns>A object which contanis the result of the creation process</returns>
        public static ItemValueCheckerResult<T> CheckSymbolsWithInstance<T>(Item communicationItem, T instance) where T : class
        {
            if (communicationItem == null)
            {
                throw new ArgumentNullException("communicationItem");
            }
            var descriptionItems = GetItemDescriptions(communicationItem);
            var itemDescriptions = descriptionItems.Item1;
            var isLittleEndian = descriptionItems.Item2;
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("ItemValueConverter created for {0}", communicationItem);
            }
            // The given instance supplies the array lengths and nested objects that the field walk
            // reads, for types whose constructor does not set them up.
            var result = CheckSymbolsInternal<T>(itemDescriptions, isLittleEndian, descriptionItems.Item3, instance);
            return result;
        }

        /// <summary>
        /// Throws InvalidOperationException when the item has no provider, and ArgumentException
        /// when browsing its ItemId yields nothing; errors are logged before being thrown.
        /// </summary>
        private static Tuple<IEnumerable<ItemNodeBase>, bool, int> GetItemDescriptions(Item communicationItem)
        {
            ProviderBase providerBase = communicationItem.Provider;
            if (providerBase == null)
            {
                _Logger.ErrorFormat("The item {0} is not connected", communicationItem.Address.ItemId);
                throw new InvalidOperationException("The item " + communicationItem.Address.ItemId + " is not connected");
            }

            // The browser is disposed when this block ends, so all the values needed are copied
            // into the tuple before leaving it.
            using (var browser = providerBase.CreateBrowser(null))
            {
                var items = browser.GetItems(communicationItem.Address.ItemId, true, false);
                if (items.Any())
                {
                    // Only the first browse match is used; its Children become the top-level
                    // descriptions that the class's fields are matched against.
                    var item = items.First();
                    if (_Logger.IsDebugEnabled)
                    {
                        _Logger.DebugFormat("IsLittleEndian {0}", browser.IsLittleEndian);
                    }
                    // The alignment in Item3 is passed on by both public entry points to the
                    // internal check.
                    return new Tuple<IEnumerable<ItemNodeBase>, bool, int>(item.Children, browser.IsLittleEndian, browser.Alignment);
                }

                _Logger.ErrorFormat("Browser can't find the item {0}", communicationItem.Address.ItemId);
                throw new ArgumentException("Browser can't find the item " + communicationItem.Address.ItemId);
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Every failure is reported through result.ErrorText rather than thrown, except for what
        /// Activator.CreateInstance itself throws, such as a missing parameterless constructor.
        /// </summary>
        internal static ItemValueCheckerResult<T> CheckSymbolsInternal<T>(IEnumerable<ItemNodeBase> descriptions, bool isLittleEndian = true, int alignment = 1, T instance = default(T))
            where T : class
        {
            var result = new ItemValueCheckerResult<T>(_Logger, isLittleEndian, alignment);
            if (descriptions == null)
            {
                result.ErrorText = "Descriptions is null";
                return result;
            }

            // The instance matters because array fields are validated against the arrays it
            // already holds, including their lengths.
            if (instance == null)
            {
                instance = Activator.CreateInstance(typeof(T)) as T;
                if (instance == null)
                {
                    result.ErrorText = "Couldn't create a instance of the type " + typeof(T);
                    return result;
                }
            }

            Type type = typeof(T);
            if (!ItemValueConverter<T>.IsClass(type))
            {
                result.ErrorText = "Instance is not a class. It is a " + type;
                return result;
            }

            CheckSymbolsForStructure(instance, type, descriptions, result);
            return result;
        }

        #endregion

        #region Private

        private static void CheckSymbolsForStructure<T>(
            object instance,
            Type type,
            IEnumerable<ItemNodeBase> descriptions,
            ItemValueCheckerResult<T> result) where T : class
        {
            // The field order from GetFieldsRecursive must follow the symbol order, because fields
            // and descriptions are paired purely by position.
            var fields = new List<FieldInfo>();
            ItemValueConverter<object>.GetFieldsRecursive(fields, type);
            // The index is shared by reference with every field check, so a field that consumes
            // several descriptions moves it past all of them.
            int descriptionIndex = 0;
            foreach (FieldInfo fieldInfo in fields)
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.Debug("Get bytes for the field " + fieldInfo);
                }

                // Reading the value gives array fields their actual length and lets nested objects
                // be inspected; a null nested object is replaced with a new one further down.
                object value = fieldInfo.GetValue(instance);

                var fieldType = fieldInfo.FieldType;

                // Try to get MarshalAsAttribute for fixed length arrays and strings
                var marshalAsAttribute = fieldInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false).FirstOrDefault() as MarshalAsAttribute;

                // The check stops at the first failing field, so ErrorText always describes the
                // earliest mismatch.
                CheckSymbolsForField(value, descriptions, ref descriptionIndex, fieldType, marshalAsAttribute, result);
                if (!result.Success)
                {
                    return;
                }
            }

            // With 3 fields consuming descriptions 0 to 2 but 4 descriptions present, the index
            // ends at 3 and fails here; running out of descriptions early is caught in
            // CheckSymbolsForField instead.
            if (descriptionIndex != descriptions.Count())
            {
                result.ErrorText = type + " contains more or less description items (symbols) than the c# structure";
                return;
            }
        }

        private static void CheckSymbolsForField<T>(
            object obj,
            IEnumerable<ItemNodeBase> descriptions,
            ref int descriptionIndex,
            Type fieldType,
            MarshalAsAttribute marshalAsAttribute,
            ItemValueCheckerResult<T> result) where T : class
        {
            if (descriptions == null)
            {
                result.ErrorText = "Descriptions is null";
                return;
            }

            if (descriptions.Count() <= descriptionIndex)
            {
                result.ErrorText = "Couldn't find symbol information for a field of type " + fieldType;
                return;
            }

            // The index moves past this field's own description before any branch runs;
            // itemDescription is null when that description is not an ItemInfo, and later branches
            // rely on that.
            var itemDescription = descriptions.ElementAt(descriptionIndex++) as ItemInfo;

            if (fieldType.IsArray)
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} has a array", fieldType);
                }
                // The array check returns the index after every description the array used, which
                // replaces the running index.
                descriptionIndex = CheckSymbolsForArrayField(descriptions, descriptionIndex, fieldType, obj, marshalAsAttribute, itemDescription, result);
                if (!result.Success)
                {
                    return;
                }
            }
            else if (ItemValueConverter<T>.IsClass(fieldType))
            {
                // A missing nested object is created only so its fields can be read; that object
                // is not stored back into the parent.
                if (obj == null)
                {
                    obj = Activator.CreateInstance(fieldType);
                }

                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} is a class or a struct", fieldType);
                }

                // At this point the object is a class or a structure
                var nodeInfo = descriptions.ElementAtOrDefault(descriptionIndex - 1) as NodeInfo;
                if (nodeInfo == null)
                {
                    result.ErrorText = "The type of " + fieldType + " is not a structure" + ". Expected type is: " + (itemDescription == null ? "unknown" : itemDescription.NativeDataType.FullName);

                    return;
                }
                IEnumerable<ItemNodeBase> children = nodeInfo.Children;
                // The recursive call starts at index 0 within the node's children, so at this
                // level a nested class uses exactly the one description already consumed.
                CheckSymbolsForStructure(obj, fieldType, children, result);
                if (!result.Success)
                {
                    return;
                }
            }
            else if (fieldType.IsPrimitive || fieldType == typeof(string))
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("{0} is a primitive type", fieldType);
                }
                // At this point the object is a simple type like int, double
                if (itemDescription == null)
                {
                    result.ErrorText = "The expected type " + fieldType + " is not a primitive";

                    return;
                }

                // Special handling for strings. The correct length need to specified by the MarshalAsAttribute
                if (marshalAsAttribute != null)
                {
                    // With MarshalAs present, the native type must equal the type that
                    // GetTypeForUnmanagedType maps from the attribute's UnmanagedType, not the
                    // field's own type.
                    if (itemDescription.NativeDataType != ItemValueConverter<T>.GetTypeForUnmanagedType(marshalAsAttribute.Value))
                    {
                        result.ErrorText =
                            "The expected type " + itemDescription.NativeDataType +
                            " is not the same type like definied by the MarshalAsAttribute (" + itemDescription.FullItemName + ")";

                        return;
                    }
                }
                else
                {
                    // Without MarshalAs, an exact type match is required; for example, an int
                    // field against a short symbol fails here.
                    if (itemDescription.NativeDataType != fieldType)
                    {
                        result.ErrorText = "The expected type " + itemDescription.NativeDataType + " is not of type " + fieldType + " (" + itemDescription.FullItemName + ")";
                        return;
                    }

                    if (fieldType == typeof(string) && marshalAsAttribute == null)
                    {
                        // All strings without MarshalAs must share one maximal length: a first
                        // string of length 81 records 81, and a later one of length 40 fails with
                        // a hint to use SizeConst.
                        if (result.MaximalStringLength != _NoMaxStringLength)
                        {
                            if ((int)itemDescription.MaximalLength != result.MaximalStringLength)
                            {
                                result.ErrorText =
                                    "The default maximal string length has different values. Last string length=" + result.MaximalStringLength + "; Current string length=" + itemDescription.MaximalLength + "! Use MarshalAs(SizeConst=" + itemDescription.MaximalLength + ") attribute";

                                return;
                            }
                        }

                        // The recorded length is passed on by CreateConverter as the converter's
                        // string length.
                        result.MaximalStringLength = (int)itemDescription.MaximalLength;
                    }
                }
            }
            else
            {
                // This branch sets the error without returning, which still stops the walk because
                // the caller checks Success.
                result.ErrorText = "The type of " + fieldType + " is not supported";
            }
        }

        /// <summary>
        /// Returns the index after the descriptions the array consumed; on error it returns the
        /// index as received, and the caller stops on the failed result.
        /// </summary>
        private static int CheckSymbolsForArrayField<T>(
            IEnumerable<ItemNodeBase> descriptions,
            int descriptionIndex,
            Type fieldType,
            object obj,
            MarshalAsAttribute marshalAsAttribute,
            ItemInfo itemDescription,
            ItemValueCheckerResult<T> result) where T: class
        {
            var array = obj as Array;
            if (array == null)
            {
                // This should never happen
                result.ErrorText = "The array " + fieldType + " is not initialized (class: " + typeof(T) + ")";
                return descriptionIndex;
            }

            // The element type comes from the CLR array unless MarshalAs gives an ArraySubType,
            // which overrides it.
            Type type = fieldType.GetElementType();
            if (marshalAsAttribute != null)
            {
                type = ItemValueConverter<T>.GetTypeForUnmanagedType(marshalAsAttribute.ArraySubType);
            }

            if (itemDescription != null)
            {
                // When the symbol itself is typed as an array, its element type must match and
                // then replaces the field-derived one.
                if (itemDescription.NativeDataType.IsArray)
                {
                    if (type != itemDescription.NativeDataType.GetElementType())
                    {
                        result.ErrorText = "The expected symbol should be a " + itemDescription.NativeDataType.GetElementType() + ", but it is a " + type;

                        return descriptionIndex;
                    }
                    type = itemDescription.NativeDataType.GetElementType();
                }
            }

            int innerDescriptionIndex = descriptionIndex;
            bool innerNode = false;
            IEnumerable<ItemNodeBase> innerDescritptions = descriptions;
            // For class elements, the array's own description (at descriptionIndex - 1) must be a
            // NodeInfo, and its children are the layout every element is checked against.
            if (ItemValueConverter<T>.IsClass(type))
            {
                // The array is full with structs
                var item = descriptions.ElementAt(descriptionIndex - 1) as NodeInfo;
                if (item != null)
                {
                    innerDescritptions = item.Children;
                    innerDescriptionIndex = 0;
                    innerNode = true;
                }
                else
                {
                    result.ErrorText = "The item of a array should be a struct but it is a " + type;

                    return descriptionIndex;
                }
            }

            // For primitive arrays, the element descriptions are the siblings that follow the
            // array's own description, one per element, starting at the current index.
            CheckSymbolsForArray(array, type, innerDescritptions, ref innerDescriptionIndex, result);
            // For a class array of 3 elements whose description was at index 5, the index is 6 on
            // entry and becomes 8, so descriptions 5 to 7 belong to the array.
            if (innerNode)
            {
                // increment descriptionIndex by array size -1 (It is 0 based)
                descriptionIndex += array.Length - 1;
            }
            else
            {
                // For a primitive array of length 4 whose description was at index 2, the elements
                // use indexes 3 to 6, so 7 is returned.
                descriptionIndex = innerDescriptionIndex;
            }

            return descriptionIndex;
        }

        private static void CheckSymbolsForArray<T>(
            Array array,
            Type typeOfItems,
            IEnumerable<ItemNodeBase> descriptions,
            ref int descriptionIndex,
            ItemValueCheckerResult<T> result) where T : class
        {

            // Loops once per element of the instance's array, so the array length set by the
            // instance decides how many descriptions are consumed.
            for (int i = 0; i < array.Length; i++)
            {
                // The index advances for every element, even when the fetched description is not
                // used.
                ItemNodeBase itemNodeBase = descriptions.ElementAtOrDefault(descriptionIndex++);
                // An element type that is itself an array fails on the first element.
                if (typeOfItems.IsArray)
                {
                    // Matrix is not supported
                    result.ErrorText = "A Matrix is not supported (" + typeOfItems + ")";
                    return;
                }

                if (typeOfItems.IsPrimitive)
                {
                    // The array contains primitive values
                    var itemInfo = itemNodeBase as ItemInfo;
                    if (itemInfo == null)
                    {
                        result.ErrorText = "The item of the array " + array.GetType() + " is not a primitive type";
                        return;
                    }

                    // Each element's own native type replaces typeOfItems, so the next element is
                    // classified by the previous symbol's type; the element types are not compared
                    // with the field's element type here.
                    typeOfItems = itemInfo.NativeDataType;
                }
                else if (ItemValueConverter<T>.IsClass(typeOfItems))
                {
                    // the array contains structs
                    object obj = Activator.CreateInstance(typeOfItems);
                    // Every element is checked against the same description list, starting from
                    // index 0, through a freshly created instance of the element type.
                    CheckSymbolsForStructure(obj, typeOfItems, descriptions, result);
                    if (!result.Success)
                    {
                        return;
                    }

                }
            }
        }

        #endregion
    }
}
