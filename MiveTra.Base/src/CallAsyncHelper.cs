using System;
using System.Threading.Tasks;

namespace MiveTra.Base
  {
  /// <summary>
  /// Static class to excute a method Asynchonously 
  /// </summary>
  public static class CallAsyncHelper
    {
    /// <summary>
    /// Calls a method asynchronously and replies with if
    /// Request messages would be replied in the original order
    /// </summary>
    public static void CallClientOrdered<T>(CallOrderedContext context, Func<T> argAction, Action<T> action, Action<T,Exception> exceptionAction) where T : class
      {
      if(context==null)
        throw new ArgumentNullException ("context");
      if(action==null)
        throw new ArgumentNullException ("action");
      if(exceptionAction==null)
        throw new ArgumentNullException ("exceptionAction");

      // Queued on the context so that callbacks run in the order they were added, which is what
      // the context is for.
      context.AddTask(() => {
        CallInternal(argAction, action, exceptionAction);
        });
      }

    /// <summary>
    /// argAction runs outside the try block, so an exception thrown by it never reaches
    /// exceptionAction and instead escapes to the task or context.
    /// </summary>
    private static void CallInternal<T>(Func<T> argAction, Action<T> action, Action<T,Exception> exceptionAction) where T : class
      {
      // Get Next request
      var cbDelegate = argAction.Invoke();

      try
        {
        action.Invoke(cbDelegate);
        }
      catch(Exception e)
        {
        // exceptionAction receives the same argument that action got, so the caller can connect
        // the failure to its request.
        exceptionAction (cbDelegate, e);
        }
      }

    /// <summary>
    /// Calls a method asynchronously and replies with if
    /// Request messages would be replied in arbritrary order
    /// </summary>
    public static void CallClientAsync<T>(Func<T> argAction, Action<T> action, Action<T,Exception> exceptionAction) where T : class
      {
      if(action==null)
        throw new ArgumentNullException ("action");
      if(exceptionAction==null)
        throw new ArgumentNullException ("exceptionAction");

      // The task is not kept or awaited, so the order of completion is arbitrary and only
      // exceptionAction reports failures of action.
      Task.Factory.StartNew(() => {
        CallInternal(argAction, action, exceptionAction);
        });
      }
    }
  }
