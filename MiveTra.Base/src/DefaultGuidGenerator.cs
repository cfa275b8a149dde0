/*
 * Supplies plain random GUIDs from Guid.NewGuid through the IGuidGenerator interface.
 */
namespace MiveTra.Base
{
  using System;
  using MiveTra.Base.Interfaces;

  public class DefaultGuidGenerator : IGuidGenerator
  {
    public Guid NewGuid()
    {
      return Guid.NewGuid();
    }
  }
}
