namespace MiveTra.Base.UI.HelpSystem
{
    using System;
    using System.Globalization;

    using MiveTra.Base.Logging;

    /// <summary>
    /// Base of the help viewers: answers whether a help key is mapped and shows its document.
    /// </summary>
    public abstract class HelpViewer
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(HelpViewer));

        /// <summary>
        /// Instance name handed to the viewer (-Instance=): the application's name.
        /// </summary>
        public static String AppContext
        {
            get { return MiveTra.Base.ApplicationName.Title; }
        }

        /// <summary>
        /// Two-letter code of the current UI culture; it names the language sub-folder and is
        /// part of the document's file name.
        /// </summary>
        public static String CurrentLanguageCode
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        public static ILogger Logger
        {
            get { return _Logger; }
        }

        public abstract bool IsHelpKeyMapped(String helpKey);

        public abstract bool IsHelpKeyMappedAndFileExists(String helpKey);

        public abstract bool LaunchViewer(String helpKey);

        /// <summary>
        /// Tells the user that no help document is mapped to the key.
        /// </summary>
        public static void DisplayMissingKey(String helpKey)
        {
            _Logger.WarnFormat("Help key '{0}' is not mapped", helpKey);
            ShowMessage(String.Format(CultureInfo.CurrentUICulture, Properties.Resources.HelpKeyNotMapped, helpKey));
        }

        /// <summary>
        /// Shows a message box with the text.
        /// </summary>
        public static void ShowMessage(String text)
        {
            MiveTra.Base.UI.Windows.MessageBox.Show(text, UIAdjustments.CurrentThreadDialogManager);
        }
    }

    /// <summary>
    /// Holds the help viewer of the application.
    /// </summary>
    public static class HelpManager
    {
        private static HelpViewer _HelpViewer;

        /// <summary>
        /// Registers the viewer that shows the help of the application (replacing an earlier one).
        /// </summary>
        public static void RegisterHelpViewer(HelpViewer helpViewer)
        {
            if (helpViewer == null)
            {
                throw new ArgumentNullException("helpViewer");
            }
            _HelpViewer = helpViewer;
        }
    }
}
