/*
 * Holds two serializable collections, Source and SourceClass contracts, and renders them as
 * multi-line text for diagnostics.
 */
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
  /// GetSourceTreeResponse
  /// </summary>
  [DataContract(Name = "GetSourceTreeResponse", Namespace = "http://www.vendor.example/services/diagnose")]
  public class GetSourceTreeResponse : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the indicated sources.
    /// </summary>
    [DataMember(Name = "Sources")]
    public IEnumerable<Source> Sources { get; set; }

    /// <summary>
    /// Gets or sets the source classes.
    /// </summary>
    [DataMember(Name = "SourceClasses")]
    public IEnumerable<SourceClass> SourceClasses { get; set; }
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
      // The header line is written even when both collections are null, so the result is never
      // empty.
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "GetSourceTreeResponse");
      stringBuilder.AppendLine();
      // A null collection is skipped, and an empty one adds nothing.
      if (this.Sources != null)
      {
        foreach (var item in this.Sources)
        {
          // Each Source's own text already ends with a line break, so the AppendLine below leaves
          // a blank line between items. A null element makes item.ToString() throw.
          stringBuilder.AppendFormat("Source: {0}", item.ToString());
          stringBuilder.AppendLine();
        }
      }

      if (this.SourceClasses != null)
      {
        foreach (var item in this.SourceClasses)
        {
          // Source classes always follow every source, so the sources come first in the output.
          stringBuilder.AppendFormat("SourceClass: {0}", item.ToString());
          stringBuilder.AppendLine();
        }
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
