/*
 * Empty data contract for a confirm-all request; it declares no data members of its own.
 */
using System.Runtime.Serialization;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.WoodScout.Contracts
{
  [DataContract(Namespace = "http://www.mivetra.com/services/woodscout/adapter", Name = "ConfirmAllRequest")]
  public class ConfirmAllRequest : ExtensibleDataHelper
  {
  }
}
