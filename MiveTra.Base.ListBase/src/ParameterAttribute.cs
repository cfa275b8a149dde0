/*
 * Marks a property as a list parameter, with read-only, config type and status column options.
 */
using System;

namespace MiveTra.Base.ListBase
{
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class ParameterAttribute : Attribute
  {
    public bool IsReadOnly { get; set; }
    public Type ConfigType { get; set; }
    public bool StatusColumn { get; set; }
  }
}
