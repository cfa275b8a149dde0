#define CODE_ANALYSIS
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace MiveTra.Base
  {
  /// <summary>
  /// Stellt Methoden bereit die den Moduswechsel von und zur Aktivierungskontext ermöglichen
  /// </summary>
  /// <remarks>http://support.microsoft.com/kb/830033</remarks>
  public sealed class ActivationContext: IDisposable
    {
    /// <summary>
    /// Owns the native activation context handle; it is released in Dispose and set to null
    /// afterwards, so the instance must not be used after disposal.
    /// </summary>
    private SafeActCtxHandle _ActivationContext;
    /// <summary>
    /// Von dieser Funktion führt die übergebene Anweisung in einem Aktivierungskontext aus.
    /// </summary>
    /// <param name="manifestFile">Optional, legt das Manifest fest mit dem der Kontext erzeugt wird.<para/>Wird dieser Parameter nicht angegeben wird das Manifest im gleichen Ordner wie die Exe erwartet</param>
    /// <param name="action">Die Anweisung die im Aktivierungskontext ausgeführt werden soll</param>
    /// <remarks>Für tiefere Rekursionen bitte den Konstruktor der Klasse <see cref="ActivationContext"/> verwenden.<para/>
    /// Muss die Anweisung ein Werte zurückgeben kann das auf allgemeinen Weg über eine Variable die im Sichtbarkeitsbereich der Anweisung liegt gemacht werden.</remarks>
    public static void Activate(string manifestFile, Action action)
      {
      // A null action returns without creating a context, so a bad manifest is not reported in
      // that case.
      if(action==null)
        return;
      // The context is activated on the calling thread here and deactivated by Dispose when the
      // using block ends, even if the action throws.
      using(new ActivationContext(manifestFile, true))
        {
        action();
        }
      }

    /// <summary>
    /// Maps each managed thread id to the cookie that ActivateActCtx returned on that thread,
    /// because a cookie can only be deactivated on the thread that activated it.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability","CA2006:UseSafeHandleToEncapsulateNativeResources: This is really a cookie...")]
    private IDictionary<int,IntPtr> _Cookies=new Dictionary<int, IntPtr>();

    /// <summary>
    /// Erzeugt einen verwaltetes Objekt, das einen Aktivierungskontext darstellt
    /// </summary>
    /// <param name="manifestFile">Der Dateiname, der Pfad der Datei oder URI des zu verwendenden Manifests.<para/>Falls nicht angegeben wird erwartet man das Manifest im gleichen Ordner in dem auch die initiierende Exe ist.</param>
    /// <param name="autoActivate">Falls auf true gesetzt wird der Aktivierungskontext als aktiv markiert, das ist auf dem Vaterthread (dem Thread der das Objekt erzeugte, nicht mehr notwendig).</param>
    public ActivationContext(string manifestFile, bool autoActivate=false)
      {
      NativeMethods.Actctx actctx=new NativeMethods.Actctx();
      // cbSize has to hold the size of the marshalled structure, otherwise CreateActCtxW rejects
      // the call.
      actctx.cbSize=Marshal.SizeOf(typeof (NativeMethods.Actctx));
      // A null manifestFile selects the manifest next to the exe, as described in the parameter docs above.
      actctx.lpSource=manifestFile ?? System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName+".manifest";
      actctx.dwFlags=0; //defaults
      _ActivationContext=NativeMethods.CreateActCtxW(ref actctx);

      // The error code is read right after the failed call, before any other native call can
      // overwrite the last Win32 error.
      if(_ActivationContext.IsInvalid)
        {
        throw new Win32Exception(Marshal.GetLastWin32Error(), "Activation context: Failed to create activation context");
        }
      if(autoActivate)
        this.Activate();
      }

    /// <summary>
    /// Aktiviert den Kontext im verwalteten Thread
    /// </summary>
    public void Activate()
      {
      int threadId=Thread.CurrentThread.ManagedThreadId;
      lock(_Cookies)
        {
        // Activating twice on the same thread throws instead of stacking a second cookie, so each
        // thread holds at most one activation of this instance.
        if(_Cookies.ContainsKey(threadId))
          throw new InvalidOperationException("Activate: Context already activated");

        IntPtr cookie;
        bool wasActivated=NativeMethods.ActivateActCtx(_ActivationContext, out cookie);
        if(!wasActivated)
          {
          throw new Win32Exception(Marshal.GetLastWin32Error(), "Activate: Failed to activate activation context");
          }

        // The cookie is recorded only after activation succeeded, so a failed activation leaves no
        // entry behind.
        _Cookies.Add(threadId, cookie);
        }
      }

    /// <summary>
    /// Deaktiviert einen Kontext
    /// </summary>
    /// <remarks>Man kann über die Klasse mit jedem Thread arbeiten.<para/>
    /// Das aber die Klasse verändert auch bei Benutzung von verschiedenen Thread immer den State der verwalteten Threads</remarks>
    public void Deactivate()
      {
      int threadId=Thread.CurrentThread.ManagedThreadId;
      lock(_Cookies)
        {
        IntPtr cookie;
        bool found=_Cookies.TryGetValue(threadId, out cookie);
        if(!found)
          throw new InvalidOperationException("Deactivate: Context not yet activated");
        // The return value of DeactivateActCtx is ignored, and the entry is removed even if
        // deactivation failed.
        NativeMethods.DeactivateActCtx(0, cookie);
        _Cookies.Remove(threadId);
        }
      }

    /// <summary>
    /// Zugriffsschutz: dient als wrapper für CreateActivationContext
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability","CA2001:AvoidCallingProblematicMethods: It is necessary for external use")]
    public IntPtr Handle
      {
      get {
        return _ActivationContext.DangerousGetHandle();
        }
      }

    #region IDisposable
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage","CA2216:DisposableTypesShouldDeclareFinalizer: The cookie is really a cookie and not a unmanaged resource")]
    public void Dispose()
      {
      lock (_Cookies)
        {
        // Only the calling thread's activation is undone here; activations made on other threads
        // keep their cookies while the handle is released.
        if(_Cookies.ContainsKey(Thread.CurrentThread.ManagedThreadId))
          this.Deactivate();
        }
      // The null check and the reset below make a second Dispose call do nothing.
      if(_ActivationContext!=null)
        _ActivationContext.Dispose();
      _ActivationContext=null;
      }
    #endregion

    internal class SafeActCtxHandle: SafeHandleZeroOrMinusOneIsInvalid
      {
      private SafeActCtxHandle()
        : base(true)
        {
        }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1811:AvoidUncalledPrivateCode: Ich bin mir nicht sicher, ob dieser Konstruktor doch durch das InterOp aufgerufen wird... siehe CreateActCtx")]
      public SafeActCtxHandle(IntPtr preexistingHandle, bool ownsHandle)
        : base(ownsHandle)
        {
        base.SetHandle(preexistingHandle);
        }

      protected override bool ReleaseHandle()
        {
        // The release result is not checked; it always reports success so the handle counts as
        // freed.
        NativeMethods.ReleaseActCtx(base.handle);
        return true;
        }
      }


    }
  }
