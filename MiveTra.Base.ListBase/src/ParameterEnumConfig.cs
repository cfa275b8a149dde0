using System;
using System.Collections.Generic;
using System.Linq;
#if !NET_CF
using SystemEx = System;
#endif

namespace MiveTra.Base.ListBase
{
    [Serializable]
    public abstract class ParameterEnumConfig : ParameterConfigBase
    {
        public abstract Array SelectionValues
        {
            get;
        }

        public abstract String GetLocalizationKeyFromValue(Object value);


        public virtual LocalizedEnumInfoEntry GetLocalizedEntryFormValue(LocalizedEnumInfo localizedInfo, Object value)
        {
            if(localizedInfo == null)
            {
                throw new ArgumentNullException(nameof(localizedInfo));
            }
            var enumValue = localizedInfo.Values.FirstOrDefault(p => Object.Equals(p.Value, value));
            return enumValue;
        }

        public override void FillLocalizationObjects(IList<LocalizedObjectBase> localizationObjects)
        {
            base.FillLocalizationObjects(localizationObjects);
            if(localizationObjects == null)
            {
                throw new ArgumentNullException(nameof(localizationObjects));
            }
            localizationObjects.Add(new LocalizedEnumInfo(this));
        }
    }

    [Serializable]
    public class ParameterEnumConfig<T> : ParameterEnumConfig
        where T : struct
    {
        public ParameterEnumConfig()
        {
#if !NET_CF
            if(!typeof(T).IsEnum)
            {
                throw new InvalidOperationException("The generic type must be an 'System.Enum'!");
            }
#endif
        }

        public override Type ValueType
        {
            get { return typeof(T); }
        }

        public override Array SelectionValues
        {
#if !NET20
            get { return typeof(T).GetEnumValues(); }
#else
            get { return Enum.GetValues(typeof(T)); }
#endif
        }

        /// <summary>
        /// The key of an enum value is "EnumTypeName.ValueName", e.g. "DayOfWeek.Monday"; null for an undefined value.
        /// </summary>
        public override String GetLocalizationKeyFromValue(Object value)
        {
            var name = value != null ? Enum.GetName(typeof(T), value) : null;
            return name != null ? typeof(T).Name + "." + name : null;
        }

    }
}
