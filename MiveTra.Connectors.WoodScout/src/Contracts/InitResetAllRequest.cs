using System.Runtime.Serialization;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.WoodScout.Contracts
{
  /// <summary>
  /// Wire contract naming the architecture object instance to reset. Renaming the Namespace or Name
  /// changes the serialized form.
  /// </summary>
  [DataContract(Namespace = "http://www.mivetra.com/services/woodscout/adapter", Name = "InitResetAllRequest")]
  public class InitResetAllRequest : ExtensibleDataHelper
  {
    /// <summary>
    /// Gets or sets the name of the architecture object instance.
    /// </summary>
    /// <value>The name of the architecture object instance.</value>
    [DataMember(Name = "ArchitectureObjectInstanceName")]
    public string ArchitectureObjectInstanceName { get; set; }
  }
}
