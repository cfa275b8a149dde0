using MiveTra.Base.Interfaces;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// Reports messages in a message box.
    /// </summary>
    public class DefaultMessageReporter : IMessageReporter
    {
        public void ShowFatalError(string messageText)
        {
            Windows.MessageBox.Show(messageText, (Windows.IDialogManager)null);
        }
    }
}
