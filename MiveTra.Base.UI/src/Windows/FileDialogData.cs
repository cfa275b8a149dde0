using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Carries the picker inputs (InitialDirectory, Filter, FilterIndex, Features, and FileName for
    /// saving) and receives the results. The same instance is read before the dialog opens and
    /// written after it closes.
    /// </summary>
    public class FileDialogData
    {
        /// <summary>
        /// The name of the file selected by the user.
        /// Do not use the FileNames or the file stream opened when creating a FileStream for this property.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the files (including the path name) selected by the user.
        /// Do not use this property or the file stream opened when creating a FileStream for this property to get the name of the file.
        /// </summary>        
        public IEnumerable<string> FileNames
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the initial directory.
        /// </summary>        
        public string InitialDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>        
        public string Filter
        {
            get;
            set;
        }

        /// <summary>
        /// Values combine bitwise. All is 4096, a bit of its own, not the OR of the flags above
        /// (1+2+4+8+16+32 = 63, 0x3F).
        /// </summary>
        [Flags]
        [SuppressMessage("Microsoft.Design", "CA1034:Nested types should not be visible", Justification = "Nested Enums should be allowed, see 'http://msdn.microsoft.com/en-us/library/ms182162.aspx'")]
        public enum FeaturesModes
        {
            None = 0,
            CanCreateFolders = 0x1,
            CanDeleteOperation = 0x2,
            CanRenameOperation = 0x4,
            CanShowPreview = 0x8,
            ShowPreviewOpen = 0x10,
            CanShowInfo = 0x20,
            PreserveCurrentDirectory = 0x40,
            All = 4096
        }

        /// <summary>
        /// Gets or sets the filter index.
        /// </summary>        
        public int FilterIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>        
        public FeaturesModes Features
        {
            get;
            set;
        }
    }
}
