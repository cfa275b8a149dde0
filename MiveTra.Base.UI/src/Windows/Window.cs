namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// A window that shows itself modally through the current thread's dialog manager (fog
    /// window, touch mode), or as a plain WPF dialog when the thread has no dialog manager.
    /// </summary>
    public class Window : System.Windows.Window
    {
        /// <summary>
        /// Shows the window modally through UIAdjustments.CurrentThreadDialogManager.
        /// </summary>
        public new bool? ShowDialog()
        {
            IDialogManager dialogManager = UIAdjustments.CurrentThreadDialogManager;
            if (dialogManager == null)
            {
                return base.ShowDialog();
            }
            return dialogManager.ShowDialog(this);
        }

        /// <summary>
        /// The plain WPF ShowDialog, called by the dialog manager once it has prepared the window.
        /// </summary>
        internal bool? InternalShowDialog()
        {
            return base.ShowDialog();
        }
    }

    /// <summary>
    /// Base of the modal dialogs.
    /// </summary>
    public class Dialog : Window
    {
        public Dialog()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }
    }

    /// <summary>
    /// Base of the main window of an application.
    /// </summary>
    public class FrameWindow : Window
    {
        public FrameWindow()
        {
            UIAdjustments.SetScaleWindow(this, true);
        }
    }
}
