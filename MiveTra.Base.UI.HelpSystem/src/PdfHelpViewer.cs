/*
 * Opens help documents in an external PDF viewer process, chosen by a help key, and closes that
 * viewer when the application exits or the culture changes. A key is resolved through KeyCache
 * against a mapping folder beside the executable into a document name and an optional named
 * destination. DetermineFullFileName turns that name into a language-specific PDF path under a
 * root folder that the constructor picks from environment variables. A single Process object in
 * _HelpProcess is kept across calls. LaunchViewer tries the primary viewer first and, outside ADK3
 * target mode, falls back to the generic viewer, recording whether the running viewer may be
 * reused.
 */
namespace MiveTra.Base.UI.HelpSystem
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using MiveTra.Base.Interfaces;

    public class PdfHelpViewer : HelpViewer, IDisposable
    {
        // Attribut values
        private const String _DefaultDocumentName = "index";

        // Private field definitions.
        private Process _HelpProcess;

        /// <summary>
        /// True after the primary viewer started and false after the fallback viewer started; when
        /// false, the next launch closes the old process and creates a new Process instead of
        /// restarting the existing one.
        /// </summary>
        private Boolean _ViewerCanHandleReload;
        /// <summary>
        /// Compared by exact ordinal match in CloseViewer to decide whether the running viewer gets
        /// the -ShutDown command.
        /// </summary>
        private readonly String _PdfViewerName;
        private readonly String _PdfGenericViewerName;

        internal String HelpMappingPath
        {
            get
            {
                return this._HelpMappingPath;
            }
        }

        internal String HelpFolderRootPath
        {
            get
            {
                return this._HelpFolderRootPath;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor reads these
        /// relative defaults through the properties before replacing both with absolute paths.
        /// </summary>
        private readonly String _HelpMappingPath = @"Help";
        private readonly String _HelpFolderRootPath = @"Help";

        // Constructors.
        public PdfHelpViewer(ILanguageManager languageManager, String pdfViewer = "MiveTra.PdfView.exe", string fallbackViewer = "AcroRd32.exe")
        {
            this._PdfViewerName = pdfViewer;
            this._PdfGenericViewerName = fallbackViewer;

            String exePath = MiveTra.Base.Path.Exe;
            DirectoryInfo exeDir = new DirectoryInfo(exePath);

            // The getter still returns "Help" here, so the mapping folder becomes the Help
            // subfolder of the executable directory.
            this._HelpMappingPath = System.IO.Path.Combine(exeDir.FullName, this.HelpMappingPath);

            // Root selection: the path and number variables together win, then the shadow path,
            // else the Help folder beside the executable; e.g. HGMACHINEPATH=D:\M with
            // HGMACHINENUMBER=12 gives D:\M\docu\machinedocu\MA_12.
            String ExpPath = Environment.GetEnvironmentVariable("HGMACHINEPATH");
            String ExpShadowPath = Environment.GetEnvironmentVariable("HGMACHINESPATH");
            String ExpNum = Environment.GetEnvironmentVariable("HGMACHINENUMBER");

            // to find if we are in TMA
            if ((ExpPath != null) && (ExpNum != null))
            {
                // TMA
                this._HelpFolderRootPath = System.IO.Path.Combine(ExpPath, "docu", "machinedocu", "MA_" + ExpNum);
            }
            else if (ExpShadowPath != null)
            {
                // Simulation (Tip-Tree)
                this._HelpFolderRootPath = System.IO.Path.Combine(ExpShadowPath, "docu", "machinedocu", "MA_0000000000");
            }
            else
            {
                // Simulation
                this._HelpFolderRootPath = System.IO.Path.Combine(exeDir.FullName, this.HelpFolderRootPath);
            }
            // Closing on a culture change sets _HelpProcess to null, so the next launch starts a
            // new viewer on the file from the new language folder.
            AppDomain.CurrentDomain.ProcessExit += CloseViewer;
            if (languageManager != null)
            {
                languageManager.CultureChanged += this.CloseViewer;
            }
        }

        /// <summary>
        /// Only acts when a process is stored; for the primary viewer it restarts the same Process
        /// object with -ShutDown and the shared instance id, then closes any main window, frees the
        /// handle and clears the field.
        /// </summary>
        private void CloseViewer(object sender, EventArgs e)
        {
            if (this._HelpProcess != null)
            {
                if (String.CompareOrdinal(this._HelpProcess.StartInfo.FileName, this._PdfViewerName) == 0)
                {
                    this._HelpProcess.StartInfo.Arguments = String.Format(CultureInfo.InvariantCulture, @"-ShutDown -Instance={0}", HelpViewer.AppContext);
                    this._HelpProcess.StartInfo.CreateNoWindow = true;
                    this._HelpProcess.Start();
                }

                if (!this._HelpProcess.HasExited)
                {
                    this._HelpProcess.CloseMainWindow();
                }
                this._HelpProcess.Close();
                this._HelpProcess = null;
            }
        }

        // Mandatory methods.
        public override bool IsHelpKeyMapped(String helpKey)
        {
            // Only checks that a mapping exists; whether the document file is present is not
            // tested.
            var documentToShow = MiveTra.Base.UI.HelpSystem.KeyMapping.KeyCache.GetMappingData(this.HelpMappingPath, helpKey);

            if (documentToShow == null)
            {
                return false;
            }
            return true;
        }

        public override bool IsHelpKeyMappedAndFileExists(String helpKey)
        {
            var documentToShow = MiveTra.Base.UI.HelpSystem.KeyMapping.KeyCache.GetMappingData(this.HelpMappingPath, helpKey);

            if (documentToShow == null)
            {
                return false;
            }

            // Resolves the trimmed name for the current language and reports only that exact file,
            // without the index fallback LaunchViewer uses.
            String helpDocument = documentToShow.HelpDocument.Trim();
            String helpDocumentFullFileName = DetermineFullFileName(helpDocument, HelpFolderRootPath);
            return File.Exists(helpDocumentFullFileName);
        }

        /// <summary>
        /// Builds root\language\name. A nine-character name gets a digit suffix tried from 9 down
        /// to 0, keeping the first existing file; e.g. ABCDEFGHI with code EN tries
        /// ABCDEFGHI9ENBA.pdf through ABCDEFGHI0ENBA.pdf, and if none exists the 0 candidate is
        /// returned.
        /// </summary>
        private static String DetermineFullFileName(String fileName, String helpFolderRootPath)
        {
            String name      = String.Empty;
            String file      = String.Empty;
            const String pdf = "pdf";

            if (fileName.Length == 9)
            {
                for (Int32 charIndex = fileName.Length; charIndex >= 0; charIndex--)
                {
                    name = String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}BA.{3}", fileName, charIndex, HelpViewer.CurrentLanguageCode, pdf);
                    file = System.IO.Path.Combine(helpFolderRootPath, HelpViewer.CurrentLanguageCode, name);
                    if (File.Exists(file))
                    {
                        break;
                    }
                }
            }
            else
            {
                if (fileName == _DefaultDocumentName)
                {
                    // The index file. File name has no indexcode.
                    name = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", fileName, pdf);
                }
                else
                {
                    // File names with length > 9
                    // ZZYYYYYYYABA.pdf always contains indexcode

                    name = String.Format(CultureInfo.InvariantCulture, "{0}{1}BA.{2}", fileName, HelpViewer.CurrentLanguageCode, pdf);
                }

                file = System.IO.Path.Combine(helpFolderRootPath, HelpViewer.CurrentLanguageCode, name);
            }

            return file;
        }

        /// <inheritdoc />
        public override Boolean LaunchViewer(String helpKey)
        {
            return this.LaunchViewer(this.HelpMappingPath, helpKey, this.HelpFolderRootPath);
        }

        public Boolean LaunchViewer(String helpMappingPath, String helpKey, String helpFolderRootPath)
        {
            // A null or empty key bypasses KeyCache and shows the index document with no anchor.
            var documentToShow = string.IsNullOrEmpty(helpKey) ?
                new MiveTra.Base.UI.HelpSystem.KeyMapping.MappingData(_DefaultDocumentName, string.Empty) :
                MiveTra.Base.UI.HelpSystem.KeyMapping.KeyCache.GetMappingData(helpMappingPath, helpKey);

            if (documentToShow == null)
            {
                HelpViewer.DisplayMissingKey(helpKey);
                return false;
            }

            String helpDocument = documentToShow.HelpDocument.Trim();
            String helpDocumentFullFileName = DetermineFullFileName(helpDocument, helpFolderRootPath);

            // A mapped file missing for the current language falls back to that language's
            // index.pdf.
            if (!File.Exists(helpDocumentFullFileName))
            {
                helpDocumentFullFileName = DetermineFullFileName(_DefaultDocumentName, helpFolderRootPath);               
            }

            if (!File.Exists(helpDocumentFullFileName))
            {
                // The message names the mapped document, not the index path that was also tried.
                HelpViewer.ShowMessage(String.Format(CultureInfo.CurrentUICulture, Properties.Resources.HelpNotFound, documentToShow.HelpDocument));
                return false;
            }

            // If the viewer supports reload, the same Process object is started again with new
            // arguments; otherwise the old viewer is closed and replaced.
            if (this._HelpProcess != null)
            {
                if (!this._ViewerCanHandleReload)
                {
                    // kill old help system if the viewer does not support re-use
                    if (!this._HelpProcess.HasExited)
                    {
                        this._HelpProcess.CloseMainWindow();
                    }
                    this._HelpProcess.Close();
                    this._HelpProcess = new Process();
                }
            }
            else
            {
                this._HelpProcess = new Process();
            }

            try
            {
                // Arguments are the optional /A "nameddest=anchor", the quoted path, -AV when that
                // base argument is set, and -Instance with AppContext; e.g. anchor Intro gives /A
                // "nameddest=Intro" "path" -Instance=context.
                this._HelpProcess.StartInfo.FileName = this._PdfViewerName;

                StringBuilder windowParameter = new StringBuilder();

                if (!String.IsNullOrEmpty(documentToShow.DocumentAnchor))
                {
                    windowParameter.AppendFormat(CultureInfo.InvariantCulture, @"/A ""nameddest={0}"" ", documentToShow.DocumentAnchor);
                }

                windowParameter.AppendFormat(CultureInfo.InvariantCulture, @"""{0}"" ", helpDocumentFullFileName);

                if (MiveTra.Base.BaseArguments.Arguments.AV)
                {
                    windowParameter.Append("-AV ");
                }

                windowParameter.AppendFormat(CultureInfo.InvariantCulture, @"-Instance={0} ", HelpViewer.AppContext);

                this._HelpProcess.StartInfo.Arguments = windowParameter.ToString();
                this._HelpProcess.Start();

                // Marks the running viewer as reusable for the next launch.
                this._ViewerCanHandleReload = true;

                return true;
            }
            catch (Win32Exception ex)
            {
                if (MiveTra.Base.Path.TargetEnvironment == MiveTra.Base.TargetMode.ADK3)
                {
                    string message = String.Format(CultureInfo.InvariantCulture, "Failed to show help document {0}", helpDocumentFullFileName);
                    HelpViewer.Logger.Error(message, ex);
                    return false;
                }
                else
                {
                    try
                    {
                        // The generic viewer gets only the anchor and path, without -AV or
                        // -Instance.
                        this._HelpProcess.StartInfo.FileName = this._PdfGenericViewerName;

                        StringBuilder windowParameter = new StringBuilder();

                        if (!String.IsNullOrEmpty(documentToShow.DocumentAnchor))
                        {
                            windowParameter.AppendFormat(CultureInfo.InvariantCulture, @"/A ""nameddest={0}""", documentToShow.DocumentAnchor);
                        }
                        windowParameter.AppendFormat(CultureInfo.InvariantCulture, @" ""{0}"" ", helpDocumentFullFileName);

                        this._HelpProcess.StartInfo.Arguments = windowParameter.ToString();
                        this._HelpProcess.Start();

                        // Forces the next launch to replace this process, and CloseViewer will not
                        // send -ShutDown to it.
                        this._ViewerCanHandleReload = false;

                        return true;
                    }
                    catch (Win32Exception exFallback) // fallback fails too
                    {
                        string message = String.Format(CultureInfo.InvariantCulture, "Failed to show help document {0}", helpDocumentFullFileName);
                        HelpViewer.Logger.Error(message, exFallback);
                        // The process never started; the next launch creates a fresh one.
                        this._HelpProcess = null;
                        return false;
                    }
                }
                
            }
        }

        // Implemnentation of the IDisposable-Pattern is used to be have the possibility to create this object
        // with a using statement.
        public void Dispose()
        {
            // Only the Process object is released and the field cleared; closing the viewer window
            // is left to CloseViewer.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && (_HelpProcess != null))
            {
                _HelpProcess.Dispose();
                _HelpProcess = null;
            }
        }
    }
}
