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
  /// UserAcknowledgeRequest
  /// </summary>
  [DataContract(Name = "UserAcknowledgeRequest", Namespace = "http://www.vendor.example/services/diagnose")]
  public class UserAcknowledgeRequest : ExtensibleDataHelper
  {
    #region Member

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the message ids.
    /// </summary>
    [DataMember(Name = "MessageIds")]
    public IEnumerable<string> MessageIds { get; set; }

    /// <summary>
    /// Gets or sets the name of the user.
    /// </summary>
    [DataMember(Name = "UserName")]
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets the comment.
    /// </summary>
    [DataMember(Name = "Comment")]
    public string Comment { get; set; }

    /// <summary>
    /// Gets or sets the acknowledgment id.
    /// </summary>
    [DataMember(Name = "AcknowledgmentId")]
    public string AcknowledgmentId { get; set; }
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "UserAcknowledgeRequest");
      stringBuilder.AppendLine();
      // The message ids come first, one line each, before the user fields.
      if (this.MessageIds != null)
      {
        foreach (var item in this.MessageIds)
        {
          stringBuilder.AppendFormat("MessageId: {0}", item);
          stringBuilder.AppendLine();
        }
      }

      // UserName, Comment and AcknowledgmentId are each printed only when they are not null.
      if (this.UserName != null)
      {
        stringBuilder.AppendFormat("UserName: {0}", this.UserName);
        stringBuilder.AppendLine();
      }

      if (this.Comment != null)
      {
        stringBuilder.AppendFormat("Comment: {0}", this.Comment);
        stringBuilder.AppendLine();
      }

      if (this.AcknowledgmentId != null)
      {
        // This id is the one sent in the request; it is printed as given.
        stringBuilder.AppendFormat("AcknowledgmentId: {0}", this.AcknowledgmentId);
        stringBuilder.AppendLine();
      }

      return stringBuilder.ToString();
    }
    #endregion
  }
}
