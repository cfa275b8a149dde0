/*
 * Server-built description of one named view, listing by name the configured parameters it shows.
 */
using System;

namespace MiveTra.Base.ListBase
{
  /// <summary>
  /// Configuration for Token List Views
  /// </summary>
  /// <remarks>
  /// This configuration is created by the server.
  /// Its content is used within the Machine Designer
  /// assembly to create the elements in "Setup->View".
  /// Only parameters on the server that are configured
  /// through this config are available in the client view.
  /// </remarks>
  [Serializable]
  public class ViewConfig
  {
    public string Name { get; set; }

    /// <summary>
    /// Get-only over a readonly field created with the object, so callers fill this collection but
    /// can never replace it or see null.
    /// </summary>
    public ViewConfigParameterCollection Parameters
    {
      get { return _Parameters; }
    }
    private readonly ViewConfigParameterCollection _Parameters = new ViewConfigParameterCollection();
  }
}
