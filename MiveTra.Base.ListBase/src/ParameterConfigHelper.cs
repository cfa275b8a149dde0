/*
 * Builds parameter configuration objects from the public instance properties of a type. FillFrom
 * checks both arguments, reads each public instance property and passes it to
 * ParamConfigFromPropertyInfo, adding only non-null results to the caller's list, so properties
 * without a ParameterAttribute are skipped. The private method picks the config kind in a fixed
 * order: a ConfigType given on the attribute, then enum, then any other value type, then string.
 * Any other property type yields null and is left out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MiveTra.Base.ListBase
{
    public static class ParameterConfigHelper
    {
        public static void FillFrom(Type type, IList<ParameterConfigBase> col)
        {
            if(type == null)
            {
                throw new ArgumentNullException("type");
            }
            if(col == null)
            {
                throw new ArgumentNullException("col");
            }

            // Entries are appended in the order reflection returns the properties, after whatever
            // the list already holds.
            var pis = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            ParameterConfigBase param;
            foreach(var pi in pis)
            {
                param = ParamConfigFromPropertyInfo(pi);
                if(param != null)
                {
                    col.Add(param);
                }
            }
        }

        private static ParameterConfigBase ParamConfigFromPropertyInfo(PropertyInfo pi)
        {
            // Passing true also returns attributes inherited from base declarations; the loop
            // keeps only the first ParameterAttribute it finds.
            var atts = pi.GetCustomAttributes(true);
            ParameterAttribute paramAtt = null;
            foreach(var item in atts)
            {
                paramAtt = item as ParameterAttribute;
                if(paramAtt != null)
                {
                    break;
                }
            }
            if(paramAtt != null)
            {
                var type = pi.PropertyType;
                if(paramAtt.ConfigType != null)
                {
                    // ConfigType must derive from ParameterConfigCustomBase and be creatable
                    // without arguments, or the creation or the cast throws; only this branch also
                    // sets PropertyType.
                    var customConfig = (ParameterConfigCustomBase)Activator.CreateInstance(paramAtt.ConfigType);
                    customConfig.Name = pi.Name;
                    customConfig.PropertyType = type;
                    customConfig.IsReadOnly = paramAtt.IsReadOnly;
                    customConfig.IsProperty = true;
                    customConfig.PropertyName = pi.Name;
                    customConfig.StatusColumn = paramAtt.StatusColumn;
                    return customConfig;
                }
                else if(type.IsEnum)
                {
                    // Enums are checked before plain value types because they are value types too,
                    // e.g. a DayOfWeek property becomes ParameterEnumConfig<DayOfWeek>.
                    var genericType = typeof(ParameterEnumConfig<>);
                    var consType = genericType.MakeGenericType(type);
                    var config = (ParameterConfigBase)Activator.CreateInstance(consType);
                    config.Name = pi.Name;
                    config.IsReadOnly = paramAtt.IsReadOnly;
                    config.IsProperty = true;
                    config.PropertyName = pi.Name;
                    config.StatusColumn = paramAtt.StatusColumn;
                    return config;
                }
                else if(type.IsValueType)
                {
                    // An int property, for example, becomes ParameterConfigValue<int>.
                    var genericType = typeof(ParameterConfigValue<>);
                    var consType = genericType.MakeGenericType(type);
                    var config = (ParameterConfigBase)Activator.CreateInstance(consType);
                    config.Name = pi.Name;
                    config.IsReadOnly = paramAtt.IsReadOnly;
                    config.IsProperty = true;
                    config.PropertyName = pi.Name;
                    config.StatusColumn = paramAtt.StatusColumn;
                    return config;
                }
                else if(type == typeof(string))
                {
                    var config = (ParameterConfigBase)new ParameterConfigString();
                    config.Name = pi.Name;
                    config.IsReadOnly = paramAtt.IsReadOnly;
                    config.IsProperty = true;
                    config.PropertyName = pi.Name;
                    config.StatusColumn = paramAtt.StatusColumn;
                    return config;
                }
            }
            // Reached when no ParameterAttribute is present or the property is a class type other
            // than string.
            return null;
        }
    }
}
