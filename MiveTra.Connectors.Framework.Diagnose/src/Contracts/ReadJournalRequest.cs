namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
  using System;
  using System.Globalization;
  using System.Runtime.Serialization;
  using System.ServiceModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Text;
  using MiveTra.Base.Services;

  /// <summary>
  /// ReadJournalRequest
  /// </summary>
  [DataContract(Name = "ReadJournalRequest", Namespace = "http://www.vendor.example/services/diagnose")]
  public class ReadJournalRequest : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the start time of the time window.
    /// </summary>
    [DataMember(Name = "StartDateTime")]
    public DateTime? StartDateTime { get; set; }

    /// <summary>
    /// Gets or sets the end time of the time window.
    /// </summary>
    [DataMember(Name = "EndDateTime")]
    public DateTime? EndDateTime { get; set; }

    /// <summary>
    /// Gets or sets the batch size.
    /// </summary>
    [DataMember(Name = "BatchSize")]
    public int BatchSize { get; set; }

    /// <summary>
    /// Gets or sets the filter.
    /// </summary>
    [DataMember(Name = "Filter")]
    public string Filter { get; set; }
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "ReadJournalRequest");
      stringBuilder.AppendLine();
      // The time window limits are optional, and an open limit simply prints no line.
      if (this.StartDateTime != null)
      {
        // The nullable time is formatted with the current culture.
        stringBuilder.AppendFormat("StartDateTime: {0}", this.StartDateTime);
        stringBuilder.AppendLine();
      }

      if (this.EndDateTime != null)
      {
        stringBuilder.AppendFormat("EndDateTime: {0}", this.EndDateTime);
        stringBuilder.AppendLine();
      }

      // BatchSize is a plain int and is printed on every call, so 0 shows as "BatchSize: 0".
      stringBuilder.AppendFormat("BatchSize: {0}", this.BatchSize);
      stringBuilder.AppendLine();
      if (this.Filter != null)
      {
        // Filter is printed exactly as stored.
        stringBuilder.AppendFormat("Filter: {0}", this.Filter);
        stringBuilder.AppendLine();
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
