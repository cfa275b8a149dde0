namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.Serialization;
  using System.ServiceModel;
  using System.Text;
  using MiveTra.Base.Services;

  /// <summary>
  /// Source
  /// </summary>
  [DataContract(Name = "Source", Namespace = "http://www.vendor.example/services/diagnose")]
  public class Source : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the id of the source.
    /// </summary>
    [DataMember(Name = "Id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the source.
    /// </summary>
    [DataMember(Name = "Name")]
    public string Name { get; set; }

    /// <summary>
    /// TextId is internal and not a DataMember, so it is not sent over the wire.
    /// </summary>
    internal string TextId { get; set; }

    /// <summary>
    /// Gets or sets the source class id.
    /// </summary>
    [DataMember(Name = "SourceClassId")]
    public string SourceClassId { get; set; }

    /// <summary>
    /// Gets or sets the child ids.
    /// </summary>
    [DataMember(Name = "ChildIds")]
    public IEnumerable<string> ChildIds { get; set; }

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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Source");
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

      if (this.SourceClassId != null)
      {
        stringBuilder.AppendFormat("SourceClassId: {0}", this.SourceClassId);
        stringBuilder.AppendLine();
      }

      // ChildIds holds only the identifiers of child sources, so this prints the ids and not the
      // child objects.
      if (this.ChildIds != null)
      {
        foreach (var item in this.ChildIds)
        {
          // One line is printed for each child id; an empty sequence prints nothing, and so does a
          // null one.
          stringBuilder.AppendFormat("ChildId: {0}", item);
          stringBuilder.AppendLine();
        }
      }

      // The Parameters lines come last, after the scalar fields.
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

    #region Conversion

    #endregion
    #endregion
  }
}
