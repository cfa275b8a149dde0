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
  /// Cause
  /// </summary>
  [DataContract(Name = "Cause", Namespace = "http://www.vendor.example/services/diagnose")]
  public class Cause : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    [DataMember(Name = "Id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [DataMember(Name = "Name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the related message identifiers.
    /// </summary>
    [DataMember(Name = "RelatedMessageIds")]
    public IEnumerable<string> RelatedMessageIds { get; set; }

    /// <summary>
    /// Gets or sets the parameters.
    /// </summary>
    [DataMember(Name = "Parameters")]
    public IEnumerable<Parameter> Parameters { get; set; }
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
      // This produces the same layout as the proxy Cause, with "Parameters" as the label where the
      // proxy uses "ParameterList".
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Cause");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }

      if (this.Name != null)
      {
        stringBuilder.AppendFormat("Name: {0}", this.Name);
        stringBuilder.AppendLine();
      }

      // A null sequence and an empty sequence give the same output here.
      if (this.RelatedMessageIds != null)
      {
        foreach (var item in this.RelatedMessageIds)
        {
          // The label keeps the spelling used by the proxy Cause, so text from both forms can be
          // compared directly.
          stringBuilder.AppendFormat("ReleatedMessageId: {0}", item);
          stringBuilder.AppendLine();
        }
      }

      if (this.Parameters != null)
      {
        foreach (var item in this.Parameters)
        {
          stringBuilder.AppendFormat("Parameters: {0}", item);
          stringBuilder.AppendLine();
        }
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
