namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.Serialization;
  using System.Text;
  using MiveTra.Base.Services;

  /// <summary>
  /// SourceClass
  /// </summary>
  [DataContract(Name = "SourceClass", Namespace = "http://www.vendor.example/services/diagnose")]
  public class SourceClass : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the id of the source class.
    /// </summary>
    [DataMember(Name = "Id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the source class.
    /// </summary>
    [DataMember(Name = "Name")]
    public string Name { get; set; }

    /// <summary>
    /// TextId is internal and not a DataMember, so it is kept out of the serialized contract.
    /// </summary>
    internal string TextId { get; set; }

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
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "SourceClass");
      stringBuilder.AppendLine();
      // Null string fields are left out entirely, not printed as empty values.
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

      // Each parameter prints its own multi-line ToString text, so the output is nested across
      // several lines.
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
