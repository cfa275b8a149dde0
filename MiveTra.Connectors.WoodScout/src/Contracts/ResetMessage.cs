using System.Runtime.Serialization;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.WoodScout.Contracts
{
  /// <summary>
  /// Wire contract that identifies an active message by Id and instance name. The Namespace and
  /// Name are fixed serialization names shared with DiagnoseMessage.
  /// </summary>
  [DataContract(Namespace = "http://www.mivetra.com/services/woodscout/adapter", Name = "ResetMessage")]
  public class ResetMessage : ExtensibleDataHelper
  {
    /// <summary>
    /// Gets or sets the output message id.
    /// </summary>
    /// <value>The id.</value>
    [DataMember(Name = "Id")]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the architecture object instance.
    /// </summary>
    /// <value>The name of the architecture object instance.</value>
    [DataMember(Name = "ArchitectureObjectInstanceName")]
    public string ArchitectureObjectInstanceName { get; set; }
  }
}
