using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using MiveTra.Base.UI.Windows;

namespace MiveTra.Connectors.WoodScout.UI
{
  internal partial class DiagnoseMessageDisplay : Dialog
  {
    #region ctor
    internal DiagnoseMessageDisplay()
    {
      InitializeComponent();

      // Ich hasse die Engherzigkeit von VS, der einem Topmost in den Prototyp schreibt,
      // und dann die Lösung nicht läuft und das Ding immer im Vordergrund bleibt... :-(
      if (Debugger.IsAttached)
        Topmost = false;
    }
    #endregion

    private void WindowClosing(object sender, CancelEventArgs e)
    {
      var messages =
        ((DefaultDiagnoseMessageDisplay)DataContext).Messages.ToArray();

      if (messages.Any(m => !m.NativeMessage.IsPulse))
      {
        // There are messages that would be lost by closing the form.
        e.Cancel = true;
        return;
      }

      if (messages.Any())
      {
        // We close because all messages are information - we remove them all now.
        IsClosing = true;
        ((DefaultDiagnoseMessageDisplay) DataContext).UserAcknowledgeCommand.Execute(null);
        IsClosing = false;
      }
    }

    internal bool IsClosing { get; private set; }
  }
}
