/*
 * Wraps one diagnose message for display and fetches its text in the current thread's UI culture
 * on every read.
 */
using System.Threading;
using MiveTra.Base.UI;

namespace MiveTra.Connectors.WoodScout.UI
{
  public class DiagnoseMessageDisplayInstance 
  {
    internal DiagnoseMessageDisplayInstance(IDiagnoseMessage diagnoseMessage)
    {
      NativeMessage = diagnoseMessage;
    }

    /// <summary>
    /// Removal from the display matches this reference by identity, so it must stay the caller's
    /// original instance.
    /// </summary>
    public IDiagnoseMessage NativeMessage { get; private set; }

    public string Text
    {
      get { return NativeMessage.GetLocalizedTextWithFillingWords(Thread.CurrentThread.CurrentUICulture); }
    }


  }
}
