/*
 * Constructing an ErrorHandler subscribes it to the application domain's unhandled-exception
 * event. When that event fires with no debugger attached, or when FatalApplicationExit is called
 * directly, the message is logged as fatal and shown to the user. After that, logging is shut down
 * and the process ends with exit code -1. With a debugger attached an unhandled exception is only
 * logged. Each call to SetDefaultExceptionHandler adds another subscription, so calling it again
 * after construction makes the handler run twice for each exception.
 */
namespace MiveTra.Base
{
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.InteropServices;
  using MiveTra.Base.Interfaces;
  using MiveTra.Base.Logging;

  public class ErrorHandler : IErrorHandler
  {
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof (ErrorHandler));

    private readonly IMessageReporter _MessageReporter;

    public ErrorHandler(IMessageReporter messageReporter)
    {
      _MessageReporter = messageReporter;

      SetDefaultExceptionHandler();
    }

    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId="MiveTra.Base.ErrorHandler+NativeMethods.MessageBox(System.IntPtr,System.String,System.String,System.Int32)")]
    public void FatalApplicationExit(string messageText)
    {
      _Logger.Fatal(messageText);
      // The message reporter passed to the constructor may be null; in that case a native message
      // box with an empty caption is shown instead.
      if (_MessageReporter != null)
      {
        _MessageReporter.ShowFatalError(messageText);
      }
      else
      {
        NativeMethods.MessageBox(IntPtr.Zero, messageText, string.Empty, 0x1030 /* OK|ICONWARNING|SYSTEMMODAL */);
      }

      // The logs are flushed here because Environment.Exit ends the process and nothing after it
      // runs.
      LogManager.Shutdown();

      Environment.Exit(-1);
    }

    public void SetDefaultExceptionHandler()
    {
      AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
    }

    private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      var ex = e.ExceptionObject as Exception;
      // An exception object that is not an Exception, which .NET itself does not throw but other
      // languages can, takes the else branch with a fixed message.
      if (ex != null)
      {
        // The exception is logged even while a debugger is attached, so the log records it before
        // the exit is skipped.
        _Logger.Fatal((object)null, ex);

        if (!Debugger.IsAttached)
        {
          FatalApplicationExit(ex.Message);
        }
      }
      else
      {
        if (!Debugger.IsAttached)
        {
          FatalApplicationExit("Unhandled Exception.");
        }
      }
    }

    internal static class NativeMethods
    {
      [SuppressMessage("Microsoft.Usage", "CA2205:UseManagedEquivalentsOfWin32Api"), DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint="MessageBox")]
      public static extern int MessageBox(IntPtr windowHandle, string text, string caption, int options);
    }
  }
}
