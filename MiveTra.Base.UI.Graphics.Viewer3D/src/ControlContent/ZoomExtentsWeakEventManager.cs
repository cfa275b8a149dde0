/*
 * Routes the content's ZoomExtentsIsActivated event to listeners that are held only weakly.
 * AddListener and RemoveListener go through one manager registered for this type. That manager
 * hooks the content's event and hands each raise on through DeliverEvent.
 */
using System;
using System.Windows;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent
{
  /// <summary>
  /// Weak event manager of <see cref="Viewer3DContent.ZoomExtentsIsActivated"/>: a listening
  /// control does not keep the content alive, nor the content the control.
  /// </summary>
  public class ZoomExtentsWeakEventManager : WeakEventManager
  {
    private ZoomExtentsWeakEventManager()
    {
    }

    public static void AddListener(Viewer3DContent source, IWeakEventListener listener)
    {
      CurrentManager.ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(Viewer3DContent source, IWeakEventListener listener)
    {
      CurrentManager.ProtectedRemoveListener(source, listener);
    }

    private static ZoomExtentsWeakEventManager CurrentManager
    {
      get
      {
        // The first call finds no stored manager, so it creates and registers one, and later calls
        // reuse it.
        var manager = (ZoomExtentsWeakEventManager)GetCurrentManager(typeof(ZoomExtentsWeakEventManager));
        if (manager == null)
        {
          manager = new ZoomExtentsWeakEventManager();
          SetCurrentManager(typeof(ZoomExtentsWeakEventManager), manager);
        }

        return manager;
      }
    }

    /// <summary>
    /// The base calls this when a source gets listeners; the handler belongs to the manager, so the
    /// content refers to the manager, not to the listeners.
    /// </summary>
    protected override void StartListening(object source)
    {
      ((Viewer3DContent)source).ZoomExtentsIsActivated += OnZoomExtentsIsActivated;
    }

    protected override void StopListening(object source)
    {
      ((Viewer3DContent)source).ZoomExtentsIsActivated -= OnZoomExtentsIsActivated;
    }

    private void OnZoomExtentsIsActivated(object sender, EventArgs e)
    {
      DeliverEvent(sender, e);
    }
  }
}
