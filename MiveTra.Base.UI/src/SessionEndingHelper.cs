/*
 * Relays the WPF application's SessionEnding event to its own static events. The static
 * constructor subscribes when the class is first used, and it throws if no WPF Application exists.
 * Each SessionEnding handler is called separately with a null sender. The first handler that sets
 * Cancel stops the rest, and in that case SessionEnded is not raised. Exceptions from handlers are
 * logged and do not stop the loop. Otherwise SessionEnded is raised with the reason converted to
 * its Win32 equivalent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using MiveTra.Base.Logging;

namespace MiveTra.Base.UI
{
  public static class SessionEndingHelper
  {
    private static readonly ILogger _Logger;

    /// <summary>
    /// If Init throws here, the type fails to initialize, and every later use of the class throws a
    /// TypeInitializationException.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static Constructor needed for static class")]
    static SessionEndingHelper()
    {
      _Logger = LogManager.GetLogger(typeof(SessionEndingHelper));
      Init();
    }

  #region Public events

    /// <summary>
    /// Occurs when [session ending].
    /// </summary>
    public static event SessionEndingCancelEventHandler SessionEnding;

    /// <summary>
    /// Occurs when [session ended].
    /// </summary>
    public static event Microsoft.Win32.SessionEndedEventHandler SessionEnded;
    #endregion

    #region Private methods

    private static void Init()
    {
      if (Application.Current == null)
      {
        throw new InvalidOperationException("Session ending helper can only be used in a wpf application");
      }
      Application.Current.SessionEnding += CurrentSessionEnding;
    }

    private static void CurrentSessionEnding(object sender, SessionEndingCancelEventArgs e)
    {
      _Logger.InfoFormat("Session ending, reason: {0}", e.ReasonSessionEnding);
      if (SessionEnding != null)
      {
        // Calling each delegate separately lets Cancel be checked after every handler and keeps
        // one failing handler from skipping the others.
        foreach(var eventHandler in SessionEnding.GetInvocationList())
        {
          var handler = (SessionEndingCancelEventHandler) eventHandler;
          try
          {
            handler(null, e);
            if (e.Cancel)
            {
              _Logger.WarnFormat("{0} was canceled", e.ReasonSessionEnding);
              return;
            }
          }
          catch(Exception ex)
          {
            _Logger.Error("Handler call failed", ex);
          }
        }
      }
      _Logger.InfoFormat("Session ended, reason: {0}", e.ReasonSessionEnding);
      // Only Logoff and Shutdown are mapped, and any other value throws from inside the event
      // handler.
      Microsoft.Win32.SessionEndReasons reason = ConvertReason(e.ReasonSessionEnding);
      if (SessionEnded != null)
      {
        foreach(var eventHandler in SessionEnded.GetInvocationList())
        {
          var handler = (Microsoft.Win32.SessionEndedEventHandler)eventHandler;
          // Each handler gets its own argument object carrying the same reason.
          var eventArgs = new Microsoft.Win32.SessionEndedEventArgs(reason);
          try
          {
            handler(null, eventArgs);
          }
          catch (Exception ex)
          {
            _Logger.Error("Handler call failed", ex);
          }
        }
      }
    }

    private static Microsoft.Win32.SessionEndReasons ConvertReason(ReasonSessionEnding reasonSessionEnding)
    {
      switch (reasonSessionEnding)
      {
        case ReasonSessionEnding.Logoff:
          return Microsoft.Win32.SessionEndReasons.Logoff;
        case ReasonSessionEnding.Shutdown:
          return Microsoft.Win32.SessionEndReasons.SystemShutdown;
        default:
          throw new ArgumentOutOfRangeException("reasonSessionEnding");
      }
    }

    #endregion
  }
}
