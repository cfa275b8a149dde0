/*
 * Data contract for a callback registration request: a register flag plus the client's id, host
 * name and process name, each exposed as a WCF data member.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using MiveTra.Base.Services;

namespace MiveTra.Base.ListBase.Contracts
{
  [DataContract( Name = "RegisterCallbackRequest", Namespace = "http://www.vendor.example/Services/List" )]
  public class RegisterCallbackRequest : ExtensibleDataHelper
  {
    [DataMember]
    public bool Register { get; set; }
    [DataMember]
    public Guid ClientId { get; set; }
    [DataMember]
    public string HostName { get; set; }
    [DataMember]
    public string ProcessName { get; set; }
  }
}
