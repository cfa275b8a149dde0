/*
 * Base for custom parameters whose value type is chosen at runtime through PropertyType, with an
 * extra Argument object.
 */
using System;

namespace MiveTra.Base.ListBase
{
  #region ParameterConfigCustomBase

  [Serializable]
  public abstract class ParameterConfigCustomBase : ParameterConfigBase
  {
    public Type PropertyType { get; set; }

    public override Type ValueType { get { return PropertyType; } }

    public object Argument { get; set; }
  }
  #endregion
}
