namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Globalization;
  using System.Runtime.Serialization;
  using System.ServiceModel;
  using System.Text;
  using MiveTra.Base.Services;

  /// <summary>
  /// Parameter.
  /// </summary>
  [DataContract(Name = "Parameter", Namespace = "http://www.vendor.example/services/diagnose")]
  public class Parameter : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the unique identification.
    /// </summary>
    /// <value>The unique identification.</value>
    [DataMember(Name = "Id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the parameter type.
    /// </summary>
    /// <value>The parameter type.</value>
    [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    [DataMember(Name = "Type")]
    public ParameterType Type { get; set; }

    /// <summary>
    /// Gets or sets the category.
    /// </summary>
    /// <value>The category.</value>
    [DataMember(Name = "Category")]
    public ParameterCategory Category { get; set; }

    /// <summary>
    /// Gets or sets the unit. Could be something like "N/A", "kg", "mile" or "joule".
    /// </summary>
    /// <value>The unit.</value>
    [DataMember(Name = "Unit")]
    public string Unit { get; set; }

    /// <summary>
    /// Gets or sets the decimal places.
    /// </summary>
    /// <value>
    /// The decimal places.
    /// </value>
    /// <remarks>
    /// Gets or sets the decimal places for double values (see: <see cref="Value"/>).
    /// </remarks>
    [DataMember(Name = "DecimalPlaces")]
    public int? DecimalPlaces { get; set; }

    /// <summary>
    /// Gets or sets the group id.
    /// </summary>
    /// <value>
    /// The group id.
    /// </value>
    [DataMember(Name = "GroupId")]
    public string GroupId { get; set; }

    /// <summary>
    /// Gets or sets the parameter value as string.
    /// </summary>
    /// <value>
    /// The parameter value as string.
    /// </value>
    [DataMember(Name = "Value")]
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets the parameter value as byte array.
    /// </summary>
    /// <value>
    /// The parameter value as byte array.
    /// </value>
    [DataMember(Name = "Data")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public byte[] Data { get; set; }

    /// <summary>
    /// Gets or sets the parameter value as stream.
    /// </summary>
    /// <value>
    /// The parameter value as video stream.
    /// </value>
    [DataMember(Name = "Video")]
    public Stream Video { get; set; }

    /// <summary>
    /// Gets or sets the text id.
    /// </summary>
    /// <value>
    /// The text id.
    /// </value>
    internal string TextId { get; set; }

    /// <summary>
    /// Gets or sets the on demand indicator.
    /// </summary>
    /// <value>
    /// The on demand indicator.
    /// </value>
    [DataMember(Name = "OnDemand")]
    public bool OnDemand { get; set; }

    /// <summary>
    /// Gets or sets the change level.
    /// </summary>
    /// <value>The change level.</value>
    [DataMember(Name = "ChangeLevel")]
    public ParameterChangeLevel ChangeLevel { get; set; }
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Parameter");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }

      // Type is printed on every call, while Category and ChangeLevel are left out when they are
      // None.
      stringBuilder.AppendFormat("Type: {0}", this.Type);
      stringBuilder.AppendLine();
      if (this.Category != ParameterCategory.None)
      {
        stringBuilder.AppendFormat("Category: {0}", this.Category);
        stringBuilder.AppendLine();
      }

      if (this.Unit != null)
      {
        stringBuilder.AppendFormat("Unit: {0}", this.Unit);
        stringBuilder.AppendLine();
      }

      // DecimalPlaces is nullable, so null and 0 are different here; 0 is printed as
      // "DecimalPlaces: 0".
      if (this.DecimalPlaces != null)
      {
        stringBuilder.AppendFormat("DecimalPlaces: {0}", this.DecimalPlaces);
        stringBuilder.AppendLine();
      }

      if (this.GroupId != null)
      {
        stringBuilder.AppendFormat("GroupId: {0}", this.GroupId);
        stringBuilder.AppendLine();
      }

      if (this.Value != null)
      {
        stringBuilder.AppendFormat("Value: {0}", this.Value);
        stringBuilder.AppendLine();
      }

      // Only the byte count is printed, never the contents; a 1024-byte payload prints "Data:
      // Length=1024".
      if (this.Data != null)
      {
        stringBuilder.AppendFormat("Data: Length={0}", this.Data.Length);
        stringBuilder.AppendLine();
      }

      // Video is never printed, and OnDemand is printed on every call because a bool has no unset
      // value.
      stringBuilder.AppendFormat("OnDemand: {0}", this.OnDemand);
      stringBuilder.AppendLine();
      if (this.ChangeLevel != ParameterChangeLevel.None)
      {
        stringBuilder.AppendFormat("ChangeLevel: {0}", this.ChangeLevel);
        stringBuilder.AppendLine();
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
