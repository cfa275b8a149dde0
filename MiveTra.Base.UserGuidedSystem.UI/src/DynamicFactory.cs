/*
 * Builds classes at runtime whose property names and types are decided by the caller, then creates
 * instances and reads or writes their properties by name through reflection.
 * GetDynamicClassFactory is the entry point: it looks up a factory for a parameter column count in
 * a static dictionary, or lays out 15 fixed properties plus 10 per parameter column and constructs
 * a new factory from that layout. The constructor turns the layout into source text via
 * CodeGenerationHelper. Create compiles that text on its first call and instantiates the class
 * from the stored result. GetProperty and SetProperty both resolve the property through
 * FindPropertyInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using MiveTra.Base.Logging;
using System.Globalization;
using System.Collections.ObjectModel;

namespace MiveTra.Base.UserGuidedSystem.UI
{
    internal class DynamicFactory
    {
        internal DynamicFactory(string namespaceName, string className, string[] propertyNames, Type[] propertyTypes)
        {
            NamespaceName = namespaceName;
            ClassName = className;
            _PropertyNames = propertyNames;
            _PropertyTypes = propertyTypes;

            // The source text is produced once, here, and is the only input Create later compiles.
            // Any exception from generation leaves the constructor, where CreateRowFactory catches
            // it.
            _CodeString = CodeGenerationHelper.GetCodeString(NamespaceName, ClassName, _PropertyNames, _PropertyTypes);
        }

        internal string NamespaceName { get; private set; }
        internal string ClassName { get; private set; }
        internal string FullyQualifiedName
        {
            // For row factories this gives "DynamicCodeGeneration.Row". Create passes it both to
            // compilation and to the lookup of the class to instantiate.
            get { return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", NamespaceName, ClassName); }
        }

        internal object Create()
        {
            // Compilation runs only on the first Create call of this factory; every later call
            // reuses the stored result and only instantiates.
            if (_CachedCompileResult == null)
            {
                _CachedCompileResult = CodeGenerationHelper.GetCompileResult(_CodeString, FullyQualifiedName);
            }
            return CodeGenerationHelper.InstantiateClass(_CachedCompileResult, FullyQualifiedName);
        }

        /// <summary>
        /// An unknown name throws ArgumentException here, whereas SetProperty only logs a warning
        /// and returns.
        /// </summary>
        internal object GetProperty(object objectInstance, string propertyName)
        {
            PropertyInfo propertyInfo = FindPropertyInfo(objectInstance, propertyName);

            if (propertyInfo == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The property '{0}' does not exist.", propertyName));
            }
            return propertyInfo.GetValue(objectInstance, null);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        internal PropertyInfo FindPropertyInfo(object objectInstance, string propertyName)
        {
            // Matching is exact and case-sensitive against the public properties of the instance's
            // runtime type; FirstOrDefault yields null when nothing matches.
            return objectInstance
                .GetType()
                .GetProperties()
                .Where(propertyInfo => propertyInfo.Name == propertyName)
                .FirstOrDefault();
        }

        internal void SetProperty(object objectInstance, string propertyName, object propertyValue)
        {
            PropertyInfo propertyInfo = FindPropertyInfo(objectInstance, propertyName);

            if (propertyInfo == null)
            {
                _Logger.WarnFormat("The property '{0}' does not exist.", propertyName);
                return;
            }

            // The value has to fit the property's type, for example an Int32 for WidthFromDepth,
            // or reflection throws.
            propertyInfo.SetValue(objectInstance, propertyValue, null);
        }


        internal static DynamicFactory GetDynamicClassFactory(int maxNeededParameterColumns)
        {
            DynamicFactory dynamicFactory = null;

            // The key is the column count behind an underscore, so 3 columns use "_3".
            string classKey = "_" + maxNeededParameterColumns;
            // When the key holds null, dynamicFactory stays null and the code below builds a new
            // factory.
            if (_RowClassesCache.ContainsKey(classKey))
            {
                object fact = null;
                if (_RowClassesCache.TryGetValue(classKey, out fact))
                {
                    dynamicFactory = (DynamicFactory)fact;
                }
            }

            // A null from CreateRowFactory (construction failed) is stored under the key as well,
            // so later calls for the same column count find null and retry creation.
            if (dynamicFactory == null)
            {
                dynamicFactory = CreateRowFactory(maxNeededParameterColumns);
                _RowClassesCache[classKey] = dynamicFactory;
            }
            return dynamicFactory;
        }

        private static DynamicFactory CreateRowFactory(int maxNeededParameterColumns)
        {
            // The arrays hold 15 fixed entries plus 10 per parameter column; for 2 columns that is
            // 15 + 2 * 10 = 35 entries.
            string[] propertyNames = new string[_Fixedcols + maxNeededParameterColumns * _Paramcols];
            Type[] propertyTypes = new Type[_Fixedcols + maxNeededParameterColumns * _Paramcols];

            // Starting at -1 lets each pre-increment write index 0 first; after the loop pos is
            // the last index written.
            int pos = -1;

            propertyNames[++pos] = "Text";
            propertyTypes[pos] = typeof(String);

            propertyNames[++pos] = "ToolTip";
            propertyTypes[pos] = typeof(String);

            propertyNames[++pos] = "Self";
            propertyTypes[pos] = typeof(object);

            propertyNames[++pos] = "Objects";
            propertyTypes[pos] = typeof(Collection<object>);

            propertyNames[++pos] = "Parent";
            propertyTypes[pos] = typeof(object);

            propertyNames[++pos] = "ConfirmCommand";
            propertyTypes[pos] = typeof(object);

            propertyNames[++pos] = "WidthFromDepth";
            propertyTypes[pos] = typeof(Int32);

            propertyNames[++pos] = "DataType";
            propertyTypes[pos] = typeof(Int32);

            propertyNames[++pos] = "ShowHeaders";
            propertyTypes[pos] = typeof(Boolean);

            propertyNames[++pos] = "AggregatText";
            propertyTypes[pos] = typeof(String);

            propertyNames[++pos] = "AggregatIcon";
            propertyTypes[pos] = typeof(object);

            propertyNames[++pos] = "IsAggregatConfirmAllowed";
            propertyTypes[pos] = typeof(bool);

            propertyNames[++pos] = "AggregatConfirmed";
            propertyTypes[pos] = typeof(bool);

            propertyNames[++pos] = "LineText";
            propertyTypes[pos] = typeof(String);

            propertyNames[++pos] = "LineIcon";
            propertyTypes[pos] = typeof(object);

            // Each pass appends 10 entries suffixed with the column index. For i = 1 these are
            // "ParameterHeader1" through "ParameterConfirmedBySensor1" at indices 25 to 34, that
            // is 15 + 10 * i onward.
            for (int i = 0; i < maxNeededParameterColumns; i++)
            {
                string colString = i.ToString(CultureInfo.InvariantCulture);
                propertyNames[++pos] = "ParameterHeader" + colString;
                propertyTypes[pos] = typeof(String);

                propertyNames[++pos] = "ParameterToolTip" + colString;
                propertyTypes[pos] = typeof(String);

                propertyNames[++pos] = "ParameterHeaderIcon" + colString;
                propertyTypes[pos] = typeof(object);

                propertyNames[++pos] = "ParameterText" + colString;
                propertyTypes[pos] = typeof(String);

                propertyNames[++pos] = "ParameterValue" + colString;
                propertyTypes[pos] = typeof(String);

                propertyNames[++pos] = "ParameterUnit" + colString;
                propertyTypes[pos] = typeof(String);

                propertyNames[++pos] = "ParameterItemsDesignation" + colString;
                propertyTypes[pos] = typeof(String);

                propertyNames[++pos] = "ParameterIsConfirmAllowed" + colString;
                propertyTypes[pos] = typeof(bool);

                propertyNames[++pos] = "ParameterConfirmed" + colString;
                propertyTypes[pos] = typeof(bool);

                propertyNames[++pos] = "ParameterConfirmedBySensor" + colString;
                propertyTypes[pos] = typeof(bool);

            }

            // This compares the entries written with the size computed from _Fixedcols and
            // _Paramcols. Writing more than allocated would already have thrown
            // IndexOutOfRangeException, so this log can only report that fewer entries were
            // written.
            if ((pos + 1) != _Fixedcols + maxNeededParameterColumns * _Paramcols)
            {
                _Logger.ErrorFormat("Expected {0} items, found {1}", _Fixedcols + maxNeededParameterColumns * _Paramcols, pos + 1);
            }

            DynamicFactory rowFactory = null;
            try
            {
                // Every row factory uses the same namespace and class name whatever its column
                // count, but each one generates and compiles its own code.
                rowFactory = new DynamicFactory("DynamicCodeGeneration", "Row", propertyNames, propertyTypes);
            }
            catch (Exception ex)
            {
                // A failed construction is logged and null is returned instead of rethrowing, so
                // callers of GetDynamicClassFactory can receive null.
                _Logger.Error("RowFactory not created", ex);
            }

            return rowFactory;
        }

        #region Member

        /// <summary>
        /// This has to match the number of fixed properties written in CreateRowFactory, and
        /// _Paramcols the number written per loop pass, because both constants size the arrays.
        /// </summary>
        private const int _Fixedcols = 15;
        private const int _Paramcols = 10;

        private readonly string[] _PropertyNames;
        private readonly Type[] _PropertyTypes;
        private readonly string _CodeString;
        private object _CachedCompileResult;
        /// <summary>
        /// Maps each column-count key to a DynamicFactory or to null. The dictionary is static, so
        /// all callers in the process share it.
        /// </summary>
        private static readonly Dictionary<string, object> _RowClassesCache = new Dictionary<string, object>();
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(DynamicFactory));

        #endregion
    }
}
