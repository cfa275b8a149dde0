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
            Delete = 0x2,
            Rename = 0x4,
            Preview = 0x8,
            PreviewOnOpen = 0x10,
            Info = 0x20,
            RestoreDirectory = 0x40,
            All = CreateFolders | Delete | Rename | Preview | PreviewOnOpen | Info
        }

        public FileDialog()
        {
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
        /// Maps the features of FileDialogData to this dialog's features.
        /// </summary>
        public static FeaturesMode ToFeaturesMode(FileDialogData.FeaturesModes features)
        {
            if ((features & FileDialogData.FeaturesModes.All) != 0)
            {
                return FeaturesMode.All | ((features & FileDialogData.FeaturesModes.PreserveCurrentDirectory) != 0 ? FeaturesMode.RestoreDirectory : FeaturesMode.None);
            }
            var result = FeaturesMode.None;
            if ((features & FileDialogData.FeaturesModes.CanCreateFolders) != 0) result |= FeaturesMode.CreateFolders;
            if ((features & FileDialogData.FeaturesModes.CanDeleteOperation) != 0) result |= FeaturesMode.Delete;
            if ((features & FileDialogData.FeaturesModes.CanRenameOperation) != 0) result |= FeaturesMode.Rename;
            if ((features & FileDialogData.FeaturesModes.CanShowPreview) != 0) result |= FeaturesMode.Preview;
            if ((features & FileDialogData.FeaturesModes.ShowPreviewOpen) != 0) result |= FeaturesMode.PreviewOnOpen;
            if ((features & FileDialogData.FeaturesModes.CanShowInfo) != 0) result |= FeaturesMode.Info;
            if ((features & FileDialogData.FeaturesModes.PreserveCurrentDirectory) != 0) result |= FeaturesMode.RestoreDirectory;
            return result;
        }

        /// <summary>
        /// Shows the dialog; true when the user confirmed a selection.
        /// </summary>
        public bool? ShowDialog()
        {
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
            if (FilterIndex > 0)
            {
                dialog.FilterIndex = FilterIndex;
            }
            dialog.RestoreDirectory = (Features & FeaturesMode.RestoreDirectory) != 0;

            bool? result = Owner != null ? dialog.ShowDialog(Owner) : dialog.ShowDialog();
            if (result == true)
            {
                FileName = dialog.FileName;
                FileNames = dialog.FileNames;
            }
            FilterIndex = dialog.FilterIndex;
            return result;
        }

        private bool? ShowFolderDialog()
        {
            string currentDirectory = Environment.CurrentDirectory;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = InitialDirectory ?? string.Empty;
                dialog.ShowNewFolderButton = (Features & FeaturesMode.CreateFolders) != 0;
                System.Windows.Forms.DialogResult dialogResult;
                if (Owner != null)
                {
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
                if (dialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                FileNames = new[] { dialog.SelectedPath };
                return true;
            }
        }
    }

    /// <summary>
    /// The pickers of the operating system, used in AV mode. The results come back in the
    /// FileDialogData as with the touch dialog.
    /// </summary>
    internal class SystemFileDialog : IFileDialog
    {
        public bool? SelectFile(FileDialogData data)
        {
            return Select(UIAdjustments.ActiveWindow, data, FileDialog.OperationMode.OpenFile);
        }

        public bool? SelectFile(System.Windows.Window owner, FileDialogData data)
        {
            return Select(owner, data, FileDialog.OperationMode.OpenFile);
        }

        public bool? SelectFiles(FileDialogData data)
        {
            return Select(UIAdjustments.ActiveWindow, data, FileDialog.OperationMode.OpenFiles);
        }

        public bool? SelectFiles(System.Windows.Window owner, FileDialogData data)
        {
            return Select(owner, data, FileDialog.OperationMode.OpenFiles);
        }

        public bool? SelectSaveFile(FileDialogData data)
        {
            return Select(UIAdjustments.ActiveWindow, data, FileDialog.OperationMode.SaveFile);
        }

        public bool? SelectSaveFile(System.Windows.Window owner, FileDialogData data)
        {
            return Select(owner, data, FileDialog.OperationMode.SaveFile);
        }

        public bool? SelectDirectory(FileDialogData data)
        {
            return Select(UIAdjustments.ActiveWindow, data, FileDialog.OperationMode.OpenDirectory);
        }

        public bool? SelectDirectory(System.Windows.Window owner, FileDialogData data)
        {
            return Select(owner, data, FileDialog.OperationMode.OpenDirectory);
        }

        private static bool? Select(System.Windows.Window owner, FileDialogData data, FileDialog.OperationMode mode)
        {
            var dialog = new FileDialog
            {
                InitialDirectory = data.InitialDirectory,
                Mode = mode,
                Filter = data.Filter,
                FilterIndex = data.FilterIndex,
                Features = FileDialog.ToFeaturesMode(data.Features),
                Owner = owner,
                FileName = data.FileName
            };
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                data.FileName = dialog.FileName;
                data.FileNames = dialog.FileNames;
                data.FilterIndex = dialog.FilterIndex;
            }
            return result;
        }
    }
}
