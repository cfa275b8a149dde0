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
  /// Message
  /// </summary>
  [DataContract(Name = "Message", Namespace = "http://www.vendor.example/services/diagnose")]
  public class Message : ExtensibleDataHelper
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
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    [DataMember(Name = "Text")]
    public string Text { get; set; }

    /// <summary>
    /// TextId has no DataMember attribute, so it is never serialized and only lives on this side of
    /// the service.
    /// </summary>
    internal string TextId { get; set; }

    /// <summary>
    /// Gets or sets the message class identifier.
    /// </summary>
    /// <value>The message class identifier.</value>
    [DataMember(Name = "ClassId")]
    public string ClassId { get; set; }

    /// <summary>
    /// Gets or sets the message class category.
    /// </summary>
    /// <value>
    /// The message class category.
    /// </value>
    [DataMember(Name = "ClassCategory")]
    public MessageClassCategory ClassCategory { get; set; }

    /// <summary>
    /// Gets or sets the state of the message.
    /// </summary>
    /// <value>The state of the message.</value>
    [DataMember(Name = "State")]
    public MessageStates State { get; set; }

    /// <summary>
    /// Gets or sets the message state changes.
    /// </summary>
    /// <value>
    /// The messaged state changes.
    /// </value>
    [DataMember(Name = "StateChanges")]
    public MessageStateChanges StateChanges { get; set; }

    /// <summary>
    /// Gets or sets the priority.
    /// </summary>
    /// <value>The priority.</value>
    [DataMember(Name = "Priority")]
    public ushort Priority { get; set; }

    /// <summary>
    /// Gets or sets the source cause tree node identifier.
    /// </summary>
    /// <value>The source cause tree node identifier.</value>
    [DataMember(Name = "SourceId")]
    public string SourceId { get; set; }

    /// <summary>
    /// Gets or sets the time the last active.
    /// </summary>
    /// <value>The time the last active.</value>
    [DataMember(Name = "TimeLastActive")]
    public DateTime? TimeLastActive { get; set; }

    /// <summary>
    /// Gets or sets the time the last inactive.
    /// </summary>
    /// <value>The time the last inactive.</value>
    [DataMember(Name = "TimeLastInactive")]
    public DateTime? TimeLastInactive { get; set; }

    /// <summary>
    /// Gets or sets the time the last acknowledged.
    /// </summary>
    /// <value>The time the last acknowledged.</value>
    [DataMember(Name = "TimeLastAcknowledged")]
    public DateTime? TimeLastAcknowledge { get; set; }

    /// <summary>
    /// Gets or sets the acknowledging operator.
    /// </summary>
    /// <value>
    /// The acknowledging operator.
    /// </value>
    [DataMember(Name = "AcknowledgingOperator")]
    public string AcknowledgingOperator { get; set; }

    /// <summary>
    /// Gets or sets the last acknowledging operator comment.
    /// </summary>
    /// <value>
    /// The last acknowledging operator comment.
    /// </value>
    [DataMember(Name = "LastAcknowledgingOperatorComment")]
    public string LastAcknowledgingOperatorComment { get; set; }

    /// <summary>
    /// Gets or sets the acknowledge group identifier.
    /// </summary>
    /// <value>The acknowledge group identifier.</value>
    [DataMember(Name = "AcknowledgeGroupId")]
    public string AcknowledgeGroupId { get; set; }

    /// <summary>
    /// Gets or sets the possible acknowledgments.
    /// </summary>
    /// <value>The possible acknowledgments.</value>
    [DataMember(Name = "Acknowledgments")]
    public IEnumerable<Acknowledgment> Acknowledgments { get; set; }

    /// <summary>
    /// Gets or sets the collection of parameters.
    /// </summary>
    /// <value>The parameters.</value>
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Message");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }
      if (this.Text != null)
      {
        stringBuilder.AppendFormat("Text: {0}", this.Text);
        stringBuilder.AppendLine();
      }
      if (this.ClassId != null)
      {
        stringBuilder.AppendFormat("ClassId: {0}", this.ClassId);
        stringBuilder.AppendLine();
      }
      // The category is printed on every call, even when it is the default value, unlike State and
      // StateChanges below.
      stringBuilder.AppendFormat("ClassCategory: {0}", this.ClassCategory);
      stringBuilder.AppendLine();
      // The State and StateChanges lines are left out when the value is None, so a missing line
      // means None and not an unknown state.
      if (this.State != MessageStates.None)
      {
        stringBuilder.AppendFormat("State: {0}", this.State);
        stringBuilder.AppendLine();
      }
      if (this.StateChanges != MessageStateChanges.None)
      {
        // The label is "StateChanged", not the property name, so anything that reads this text
        // must match this spelling.
        stringBuilder.AppendFormat("StateChanged: {0}", this.StateChanges);
        stringBuilder.AppendLine();
      }

      // Priority is a ushort and is printed on every call, so 0 appears as "Priority: 0".
      stringBuilder.AppendFormat("Priority: {0}", this.Priority);
      stringBuilder.AppendLine();
      if (this.SourceId != null)
      {
        stringBuilder.AppendFormat("SourceId: {0}", this.SourceId);
        stringBuilder.AppendLine();
      }
      if (this.TimeLastActive != null)
      {
        // The nullable timestamps are formatted with the current culture, so the date text depends
        // on the machine settings.
        stringBuilder.AppendFormat("TimeLastActive: {0}", this.TimeLastActive);
        stringBuilder.AppendLine();
      }
      if (this.TimeLastInactive != null)
      {
        stringBuilder.AppendFormat("TimeLastInactive: {0}", this.TimeLastInactive);
        stringBuilder.AppendLine();
      }
      if (this.TimeLastAcknowledge != null)
      {
        // The label matches the DataMember name "TimeLastAcknowledged" and not the property name
        // TimeLastAcknowledge.
        stringBuilder.AppendFormat("TimeLastAcknowledged: {0}", this.TimeLastAcknowledge);
        stringBuilder.AppendLine();
      }
      if (this.AcknowledgingOperator != null)
      {
        stringBuilder.AppendFormat("AcknowledgingOperator: {0}", this.AcknowledgingOperator);
        stringBuilder.AppendLine();
      }
      if (this.LastAcknowledgingOperatorComment != null)
      {
        stringBuilder.AppendFormat("LastAcknowledgingOperatorComment: {0}", this.LastAcknowledgingOperatorComment);
        stringBuilder.AppendLine();
      }
      if (this.AcknowledgeGroupId != null)
      {
        stringBuilder.AppendFormat("AcknowledgeGroupId: {0}", this.AcknowledgeGroupId);
        stringBuilder.AppendLine();
      }

      if (this.Acknowledgments != null)
      {
        foreach (var item in this.Acknowledgments)
        {
          // Each acknowledgment prints its own multi-line ToString text after the label.
          stringBuilder.AppendFormat("Acknowledgment: {0}", item);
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
