/*
 * Parameter configurations for value types, with optional bounds and decimal places, and for
 * strings.
 */
using System;
using System.Collections.Generic;

namespace MiveTra.Base.ListBase
{
  #region ParameterConfigValue<T>

  [Serializable]
  public class ParameterConfigValue<T> : ParameterConfigBase where T : struct
  {
    static readonly Comparer<T> _DefaultComparer = Comparer<T>.Default;
    public override Type ValueType { get { return typeof(T); } }
    public T? Min { get; set; }
    public T? Max { get; set; }
    public int? DecimalPlaces { get; set; }

    /// <summary>
    /// Both bounds are inclusive, compared with the type's default comparer, and an unset bound is
    /// ignored: with Min 0 and Max 10, 10 is valid and 11 is not.
    /// </summary>
    public bool IsValid(T value)
    {
      if (Min.HasValue)
      {
        if (_DefaultComparer.Compare(value, Min.Value) < 0) return false;
      }
      if (Max.HasValue)
      {
        if (_DefaultComparer.Compare(value, Max.Value) > 0) return false;
      }
      return true;
    }
  }

  #endregion

  #region ParameterConfigString

  [Serializable]
  public class ParameterConfigString : ParameterConfigBase
  {
    public override Type ValueType { get { return typeof(string); } }
  }
  #endregion
}
