using System;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent
{
  /// <summary>
  /// Represents an object that contains information about the zoom extents event.
  /// </summary>
  public class ZoomExtentsEventArgs : EventArgs
  {
    /// <summary>
    /// IsOnDetail is set by the raiser and is passed to handlers unchanged.
    /// </summary>
    public ZoomExtentsEventArgs(bool isOnDetail)
    {
      IsOnDetail = isOnDetail;
    }

    public bool IsOnDetail { get; set; }
  }
}
