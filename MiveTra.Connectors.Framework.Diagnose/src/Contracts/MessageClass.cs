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
  /// MessageClass
  /// </summary>
  [DataContract(Name = "MessageClass", Namespace = "http://www.vendor.example/services/diagnose")]
  public class MessageClass : ExtensibleDataHelper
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
    /// Gets or sets the message class category.
    /// </summary>
    [DataMember(Name = "ClassCategory")]
    public MessageClassCategory ClassCategory { get; set; }

    /// <summary>
    /// Gets or sets the possible causes.
    /// </summary>
    [DataMember(Name = "Causes")]
    public IEnumerable<Cause> Causes { get; set; }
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "MessageClass");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }

      // The category is printed on every call under the label "Category", which is shorter than
      // the property name.
      stringBuilder.AppendFormat("Category: {0}", this.ClassCategory);
      stringBuilder.AppendLine();

      // Each cause prints its full multi-line text, including its related message ids and
      // parameters.
      if (this.Causes != null)
      {
        foreach (var item in this.Causes)
        {
          // Nesting makes this output grow with the number of causes times the number of
          // parameters in each.
          stringBuilder.AppendFormat("Cause: {0}", item);
          stringBuilder.AppendLine();
        }
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
