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
  /// Acknowledgment
  /// </summary>
  [DataContract(Name = "Acknowledgment", Namespace = "http://www.vendor.example/services/diagnose")]
  public class Acknowledgment : ExtensibleDataHelper
  {
    #region Members

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the id of the acknowledgment.
    /// </summary>
    [DataMember(Name = "Id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the acknowledgment.
    /// </summary>
    [DataMember(Name = "Name")]
    public string Name { get; set; }

    /// <summary>
    /// TextId is internal and not serialized; the proxy Acknowledgment sets TextId, while this
    /// contract form carries Name.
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Acknowledgment");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }

      // Name is printed only when it is set; the proxy form prints a TextId line at this point
      // instead.
      if (this.Name != null)
      {
        stringBuilder.AppendFormat("Name: {0}", this.Name);
        stringBuilder.AppendLine();
      }

      // Each parameter adds its own nested multi-line text.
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
