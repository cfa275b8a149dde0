/*
 * Sends every public overload to one private Show. The overloads without an owner use
 * UIAdjustments.ActiveWindow, those without a caption use an empty string, and those without a
 * dialog manager use UIAdjustments.CurrentThreadDialogManager. The private Show lets a dialog
 * manager with a UnitTestMessageBoxResult answer without showing anything; otherwise it calls the
 * WPF MessageBox, owned when an owner is known.
 */
using System.Windows;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Message boxes of the application. Where the dialog manager has a UnitTestMessageBoxResult,
    /// that result is returned and nothing is shown.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(System.Windows.Window owner, string messageBoxText)
        {
            // The OK button and no icon are fixed here; only the text comes from the caller.
            return Show(owner, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, UIAdjustments.CurrentThreadDialogManager);
        }

        public static MessageBoxResult Show(System.Windows.Window owner, string messageBoxText, string caption)
        {
            return Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, UIAdjustments.CurrentThreadDialogManager);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(UIAdjustments.ActiveWindow, messageBoxText, caption, button, MessageBoxImage.None, UIAdjustments.CurrentThreadDialogManager);
        }

        /// <summary>
        /// A null dialog manager shows the box without asking any manager.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, IDialogManager dialogManager)
        {
            return Show(UIAdjustments.ActiveWindow, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, dialogManager);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, IDialogManager dialogManager)
        {
            return Show(UIAdjustments.ActiveWindow, messageBoxText, caption, button, icon, dialogManager);
        }

        private static MessageBoxResult Show(System.Windows.Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, IDialogManager dialogManager)
        {
            // The unit-test result is checked before the owner, so it is returned even when no
            // window exists.
            if (dialogManager != null && dialogManager.UnitTestMessageBoxResult.HasValue)
            {
                return dialogManager.UnitTestMessageBoxResult.Value;
            }
            // A null owner, whether passed in or taken from ActiveWindow, gives an unowned box.
            if (owner != null)
            {
                return System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon);
            }
            return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
