/*
 * Puts the Win32 open and save dialogs and the Windows Forms folder browser behind one set of
 * properties. Callers set Mode, Filter, FilterIndex, InitialDirectory, Features and Owner, call
 * ShowDialog, and then read FileName, FileNames and FilterIndex. ShowDialog sends OpenDirectory to
 * the folder browser and every other mode to an open or save dialog. ToFeaturesMode reduces
 * FileDialogData flags to the two features these pickers can honour.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// File and folder picker for every mode. It shows the standard open/save dialogs
    /// (Microsoft.Win32) and the folder browser (System.Windows.Forms).
    /// </summary>
    public class FileDialog
    {
        public enum OperationMode
        {
            OpenFile,
            OpenFiles,
            SaveFile,
            OpenDirectory
        }

        [Flags]
        public enum FeaturesMode
        {
            None = 0,
            CreateFolders = 0x1,
            RestoreDirectory = 0x40
        }

        public FileDialog()
        {
            // FileNames starts empty, not null, so callers can enumerate it even when the dialog
            // was cancelled or never shown.
            FileNames = Enumerable.Empty<string>();
        }

        public string InitialDirectory { get; set; }

        public OperationMode Mode { get; set; }

        public string Filter { get; set; }

        /// <summary>1-based index of the selected filter.</summary>
        public int FilterIndex { get; set; }

        public FeaturesMode Features { get; set; }

        public System.Windows.Window Owner { get; set; }

        public string FileName { get; set; }

        public IEnumerable<string> FileNames { get; set; }

        /// <summary>
        /// Maps the features of FileDialogData to the two this dialog knows (the system pickers
        /// offer no delete, rename, preview or info).
        /// </summary>
        public static FeaturesMode ToFeaturesMode(FileDialogData.FeaturesModes features)
        {
            var result = FeaturesMode.None;
            // CreateFolders is set when the flags share any bit with CanCreateFolders or All.
            if ((features & (FileDialogData.FeaturesModes.CanCreateFolders | FileDialogData.FeaturesModes.All)) != 0) result |= FeaturesMode.CreateFolders;
            if ((features & FileDialogData.FeaturesModes.PreserveCurrentDirectory) != 0) result |= FeaturesMode.RestoreDirectory;
            return result;
        }

        /// <summary>
        /// Shows the dialog; true when the user confirmed a selection.
        /// </summary>
        public bool? ShowDialog()
        {
            // Folder mode ignores Filter and FilterIndex.
            if (Mode == OperationMode.OpenDirectory)
            {
                return ShowFolderDialog();
            }

            Microsoft.Win32.FileDialog dialog;
            if (Mode == OperationMode.SaveFile)
            {
                dialog = new Microsoft.Win32.SaveFileDialog { FileName = FileName ?? string.Empty };
            }
            else
            {
                dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = Mode == OperationMode.OpenFiles };
            }
            dialog.InitialDirectory = InitialDirectory ?? string.Empty;
            dialog.Filter = Filter ?? string.Empty;
            // FilterIndex is 1-based; a value of 0 or less keeps the dialog's own default.
            if (FilterIndex > 0)
            {
                dialog.FilterIndex = FilterIndex;
            }
            dialog.RestoreDirectory = (Features & FeaturesMode.RestoreDirectory) != 0;

            // Passing Owner makes the picker modal to that window.
            bool? result = Owner != null ? dialog.ShowDialog(Owner) : dialog.ShowDialog();
            // When the user cancels, FileName and FileNames keep their earlier values.
            if (result == true)
            {
                FileName = dialog.FileName;
                FileNames = dialog.FileNames;
            }
            // FilterIndex is written back whatever the result, so the filter the user last chose
            // is remembered for the next call.
            FilterIndex = dialog.FilterIndex;
            return result;
        }

        private bool? ShowFolderDialog()
        {
            // The current directory is saved before the browser opens, and it is put back only
            // when RestoreDirectory is set.
            string currentDirectory = Environment.CurrentDirectory;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = InitialDirectory ?? string.Empty;
                dialog.ShowNewFolderButton = (Features & FeaturesMode.CreateFolders) != 0;
                System.Windows.Forms.DialogResult dialogResult;
                if (Owner != null)
                {
                    // NativeWindow wraps the HWND of the WPF owner so that the Windows Forms
                    // dialog can take it as its owner; ReleaseHandle detaches the wrapper without
                    // destroying the window.
                    var owner = new System.Windows.Forms.NativeWindow();
                    owner.AssignHandle(new System.Windows.Interop.WindowInteropHelper(Owner).Handle);
                    dialogResult = dialog.ShowDialog(owner);
                    owner.ReleaseHandle();
                }
                else
                {
                    dialogResult = dialog.ShowDialog();
                }
                if ((Features & FeaturesMode.RestoreDirectory) != 0)
                {
                    Environment.CurrentDirectory = currentDirectory;
                }
                // Any result other than OK gives false (never null) and leaves FileName unchanged.
                if (dialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                // In folder mode FileNames always holds exactly the one selected path.
                FileName = dialog.SelectedPath;
                FileNames = new[] { dialog.SelectedPath };
                return true;
            }
        }
    }

    /// <summary>
    /// The pickers of the operating system, used in AV mode: the same FileDialog wrappers as the
    /// touch mode.
    /// </summary>
    internal class SystemFileDialog : TouchableFileDialog
    {
    }
}
