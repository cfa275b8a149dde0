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
  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  internal class DiagnoseMessageDisplay : Dialog, IComponentConnector
  {
    #region Fields
    private bool _contentLoaded;
    #endregion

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

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        var resourcePath = new Uri("/MiveTra.Connectors.WoodScout;component/ui/diagnosemessagedisplay.xaml", UriKind.Relative);
        Application.LoadComponent(this, resourcePath);
    }

    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          ((DiagnoseMessageDisplay)(target)).Closing += WindowClosing;
          return;
        default:
          _contentLoaded = true;
          return;
      }
    }
  }
}
