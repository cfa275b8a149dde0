/*
 * The application's main window, built on FrameWindow, forwards changes of its WPF Language
 * property to the MainModel held in its DataContext. When the AV flag in the base arguments is
 * set, it switches to a fixed display mode and caps its size. Any exception during construction is
 * shown in a message box instead of being thrown to the caller.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Windows;
using System.Windows.Controls;

using MiveTra.Base.UI.Windows;

using RenraTo.MakeST.UI.ViewModels;
using MiveTra.Base.UI;
using MiveTra.Base.Interfaces;
using MiveTra.Base.Settings;

namespace RenraTo.MakeST.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : FrameWindow, IDisposable
    {
        #region Properties

        public int WindowWidth { get; set; }

        public int WindowHeight { get; set; }

        #endregion

        #region Construction

        public MainWindow(ILanguageManager languageManager, IUserManager userManager, IDialogManager dialogManager, IApplicationSettings applicationSettings, IErrorHandler errorHandler)
        {
            try
            {
                if (dialogManager == null)
                    throw new ArgumentNullException("dialogManager");

                // The listener is registered before InitializeComponent, so a Language value
                // applied while the XAML loads also triggers OnLanguageChanged.
                var languageDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                    FrameworkElement.LanguageProperty, typeof(MainWindow));
                languageDescriptor.AddValueChanged(this, OnLanguageChanged);

                InitializeComponent();

                if (MiveTra.Base.BaseArguments.Arguments.AV)
                {
                    SetValue(UIAdjustments.DisplayModeProperty, MiveTra.Base.UI.DisplayMode.AV1440x900);
                    this.MaxHeight = RenraTo.MakeST.UI.Data.GlobDef.AvHeight;
                    this.MaxWidth = RenraTo.MakeST.UI.Data.GlobDef.AvWidth;
                }
            }
            catch (Exception ex)
            {
                MiveTra.Base.UI.Windows.MessageBox.Show(ex.ToString(), dialogManager);
            }
        }

        /// <summary>
        /// Does nothing when DataContext is null or is not a MainModel, for example before a view
        /// model has been assigned.
        /// </summary>
        void OnLanguageChanged(object sender, EventArgs e)
        {
            var mainModel = DataContext as MainModel;
            if (mainModel != null)
                mainModel.OnLanguageChanged();
        }

        #endregion

        #region Destruction

        public void Dispose()
        {
            // Follows the dispose pattern: Dispose(true), then SuppressFinalize so the garbage
            // collector skips finalization for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {

        }

        #endregion
    }
}
