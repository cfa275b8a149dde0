/*
 * Describes one list parameter (column) and reads or writes its value on an entry. When IsProperty
 * is set it goes through a reflected property named by PropertyName; otherwise it uses the entry's
 * AdditionalParameters dictionary keyed by Name. ParameterConfigCollection groups several of them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

namespace MiveTra.Base.ListBase
{
  [Serializable]
  public abstract class ParameterConfigBase
  {
    /// <summary>
    /// Not serialized: after deserialization it is looked up again on first GetValue or SetValue,
    /// using the runtime type of that first entry.
    /// </summary>
    [NonSerialized]
    private PropertyInfo _PropertyInfo;

    public abstract Type ValueType { get; }

    public string Name { get; set; }
    public string HeaderTextId { get; set; }

    public virtual void FillLocalizationObjects(IList<LocalizedObjectBase> localizationObjects)
    {
      if (localizationObjects == null) throw new ArgumentNullException("localizationObjects");
      localizationObjects.Add(new LocalizedHeader { HeaderKey = HeaderTranslationKey });
    }

    /// <summary>
    /// Falls back to Name when HeaderTextId is empty: Name "Temp" with no HeaderTextId gives
    /// "Temp".
    /// </summary>
    public string HeaderTranslationKey { get { return String.IsNullOrEmpty(HeaderTextId) ? Name : HeaderTextId; } }

    public bool IsProperty { get; internal set; }
    public string PropertyName { get; internal set; }
    public bool IsReadOnly { get; set; }
    public object Tag { get; set; }

    public virtual object GetValue(ListEntryBase entry)
    {
      if (entry == null) throw new ArgumentNullException("entry");
      if (IsProperty)
      {
        if (_PropertyInfo == null) _PropertyInfo = entry.GetType().GetProperty(PropertyName);
        return _PropertyInfo.GetValue(entry, null);
      }
      object value;
      // A parameter missing from the dictionary reads as null rather than throwing.
      if (entry.AdditionalParameters.TryGetValue(Name, out value)) return value;
      return null;
    }

    public virtual void SetValue(ListEntryBase entry, object value)
    {
      if (entry == null) throw new ArgumentNullException("entry");
      // A non-null value of another type is converted through Converters.TryTo; a null conversion
      // result throws InvalidCastException. A null value is stored without conversion.
      if (value != null && !ValueType.IsInstanceOfType(value))
      {
        object val = Converters.TryTo(ValueType, value);
        if (val == null) throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Could not convert {0} to type {1}", value.GetType(), ValueType));
        value = val;
      }

      if (IsProperty)
      {
        if (_PropertyInfo == null) _PropertyInfo = entry.GetType().GetProperty(PropertyName);
        _PropertyInfo.SetValue(entry, value, null);
        return;
      }
      entry.AdditionalParameters[Name] = value;
    }

    public string Unit { get; set; }
    public bool StatusColumn { get; set; }
  }

  #region ParameterConfigCollection

  [Serializable]
  public class ParameterConfigCollection : System.Collections.ObjectModel.Collection<ParameterConfigBase>
  {
  }
  #endregion
}
