using System;
using System.Windows;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Opens dialogs (see DialogManager).
    /// </summary>
    public interface IDialogManager
    {
        /// <summary>
        /// The file and folder pickers.
        /// </summary>
        IFileDialog FileDialog { get; }

        /// <summary>
        /// True: dialogs without fog window and topmost (for screenshots and development).
        /// </summary>
        bool AVMode { get; }

        /// <summary>
        /// The result a message box returns without being shown (unit tests), or null.
        /// </summary>
        MessageBoxResult? UnitTestMessageBoxResult { get; }

        bool? ShowDialog(System.Windows.Window dialog);

        bool? ShowDialog(System.Windows.Window dialog, System.Windows.Window owner);

        bool? ShowDialog(System.Windows.Window dialog, IntPtr owner);

        bool? ShowDialog(System.Windows.Window dialog, object ownerViewModel);

        bool? ShowDialog<T>(object viewModel, object ownerViewModel) where T : System.Windows.Window;
    }

    /// <summary>
    /// Picks files and folders; the inputs and results travel in FileDialogData.
    /// </summary>
    public interface IFileDialog
    {
        bool? SelectFile(FileDialogData data);

        bool? SelectFile(System.Windows.Window owner, FileDialogData data);

        bool? SelectFiles(FileDialogData data);

        bool? SelectFiles(System.Windows.Window owner, FileDialogData data);

        bool? SelectSaveFile(FileDialogData data);

        bool? SelectSaveFile(System.Windows.Window owner, FileDialogData data);

        bool? SelectDirectory(FileDialogData data);

        bool? SelectDirectory(System.Windows.Window owner, FileDialogData data);
    }
}
