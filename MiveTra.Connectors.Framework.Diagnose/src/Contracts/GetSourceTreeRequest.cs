namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Runtime.Serialization;
  using System.ServiceModel;
  using System.Text;
  using MiveTra.Base.Services;

  /// <summary>
  /// GetSourceTreeRequest
  /// </summary>
  [DataContract(Name = "GetSourceTreeRequest", Namespace = "http://www.vendor.example/services/diagnose")]
  public class GetSourceTreeRequest : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the source ids.
    /// </summary>
    [DataMember(Name = "SourceIds")]
    public IEnumerable<string> SourceIds { get; set; }

    /// <summary>
    /// Gets or sets the source class ids.
    /// </summary>
    [DataMember(Name = "SourceClassIds")]
    public IEnumerable<string> SourceClassIds { get; set; }
    #endregion

    #region Methods
    /// <summary>
    /// Convert to string
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
    /// </returns>
    [ExcludeFromCodeCoverage]
    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "GetSourceTreeRequest");
      stringBuilder.AppendLine();
      if (this.SourceIds != null)
      {
        foreach (var item in this.SourceIds)
        {
          // Calling ToString() on a string element throws if the element is null.
          stringBuilder.AppendFormat("SourceId: {0}", item.ToString());
          stringBuilder.AppendLine();
        }
      }

      if (this.SourceClassIds != null)
      {
        foreach (var item in this.SourceClassIds)
        {
          // As with the source ids, a null element throws here.
          stringBuilder.AppendFormat("SourceClassId: {0}", item.ToString());
          stringBuilder.AppendLine();
        }
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
