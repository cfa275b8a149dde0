using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.WoodScout.Contracts
{
  /// <summary>
  /// Wire contract for one active diagnose message. The Namespace and Name values are part of the
  /// serialized form, so changing them breaks compatibility with peers using the same contract.
  /// ExtensibleDataHelper is the base for every contract in this file set.
  /// </summary>
  [DataContract(Namespace = "http://www.mivetra.com/services/woodscout/adapter", Name = "DiagnoseMessage")]
  public class DiagnoseMessage : ExtensibleDataHelper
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

    /// <summary>
    /// Gets or sets the time since which the message is active.
    /// </summary>
    /// <value>The active since.</value>
    [DataMember(Name = "ActiveSince")]
    public DateTime ActiveSince { get; set; }

    /// <summary>
    /// Gets or sets the category.
    /// </summary>
    /// <value>The category.</value>
    [DataMember(Name = "Category")]
    public DiagnoseCategory Category { get; set; }

    /// <summary>
    /// Gets or sets a collection of words to fill the placeholders of the message with.
    /// </summary>
    [DataMember(Name = "FillingWords")]
    public IEnumerable<string> FillingWords { get; set; }
  }
}
