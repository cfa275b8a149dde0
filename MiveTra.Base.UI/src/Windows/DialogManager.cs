#define CODE_ANALYSIS

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Data;

using Microsoft.Win32;

using MiveTra.Base.Logging;
using MiveTra.Base.UI.Themes.Resources;

using ApplicationResources = MiveTra.Base.UI.Properties.Resources;

using Telerik.Windows.Controls;


namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// Wraps FileDialog for every picker mode. Each call copies its inputs from FileDialogData into
    /// a new dialog and writes the results back into the same FileDialogData after the dialog
    /// closes.
    /// </summary>
    internal class TouchableFileDialog : IFileDialog
    {
        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectFile(FileDialogData data)
        {
            return InternalSelectFile(UIAdjustments.ActiveWindow, data, FileDialog.OperationMode.OpenFile);
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectFile(System.Windows.Window owner, FileDialogData data)
        {
            return InternalSelectFile(owner, data, FileDialog.OperationMode.OpenFile);
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectFiles(FileDialogData data)
        {
            return InternalSelectFile(UIAdjustments.ActiveWindow, data, FileDialog.OperationMode.OpenFiles);
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectFiles(System.Windows.Window owner, FileDialogData data)
        {
            return InternalSelectFile(owner, data, FileDialog.OperationMode.OpenFiles);
        }

        /// <summary>
        /// FileName, FileNames and FilterIndex are copied back whatever the result, so after a
        /// cancel they hold whatever the dialog held at close.
        /// </summary>
        private static bool? InternalSelectFile(System.Windows.Window owner, FileDialogData data, FileDialog.OperationMode operationMode)
        {
            var dialog = new FileDialog
            {
                InitialDirectory = data.InitialDirectory,
                Mode = operationMode,
                Filter = data.Filter,
                FilterIndex = data.FilterIndex,
                Features = FileDialog.ToFeaturesMode(data.Features),
                Owner = owner
            };

            bool? result = dialog.ShowDialog();

            data.FileName = dialog.FileName;
            data.FileNames = dialog.FileNames;
            data.FilterIndex = dialog.FilterIndex;

            return result;
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectSaveFile(FileDialogData data)
        {
            return InternalSaveFile(UIAdjustments.ActiveWindow, data);
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectSaveFile(System.Windows.Window owner, FileDialogData data)
        {
            return InternalSaveFile(owner, data);
        }

        /// <summary>
        /// Unlike the open modes, FileName is also passed in, so a preset name reaches the save
        /// dialog.
        /// </summary>
        private static bool? InternalSaveFile(System.Windows.Window owner, FileDialogData data)
        {
            var dialog = new FileDialog()
            {
                InitialDirectory = data.InitialDirectory,
                Mode = FileDialog.OperationMode.SaveFile,
                Filter = data.Filter,
                FilterIndex = data.FilterIndex,
                Features = FileDialog.ToFeaturesMode(data.Features),
                Owner = owner,
                FileName = data.FileName,
            };

            bool? result = dialog.ShowDialog();

            data.FileName = dialog.FileName;
            data.FileNames = dialog.FileNames;
            data.FilterIndex = dialog.FilterIndex;
            return result;
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectDirectory(FileDialogData data)
        {
            return InternalSelectDirectory(UIAdjustments.ActiveWindow, data);
        }

        /// <summary>
        /// Shows the file dialog
        /// </summary>
        /// <param name="owner">owner window</param>
        /// <param name="data">file dialog data (results are stored inside)</param>
        /// <returns>true for pressing OK button, otherwise false</returns>
        public bool? SelectDirectory(System.Windows.Window owner, FileDialogData data)
        {
            return InternalSelectDirectory(owner, data);
        }

        /// <summary>
        /// No Filter or FilterIndex is passed, and FilterIndex in data is left as it was; results
        /// come back only through FileName and FileNames.
        /// </summary>
        private static bool? InternalSelectDirectory(System.Windows.Window owner, FileDialogData data)
        {
            var dialog = new FileDialog()
            {
                InitialDirectory = data.InitialDirectory,
                Mode = FileDialog.OperationMode.OpenDirectory,
                Features = FileDialog.ToFeaturesMode(data.Features),
                Owner = owner,
            };

            bool? result = dialog.ShowDialog();
            data.FileName = dialog.FileName;
            data.FileNames = dialog.FileNames;

            return result;
        }
    }
    /// <summary>
    /// This class is responsible for opening dialogs in the software.
    /// Non-transparent window mode (AVMode) is useful for screenshots in manual!
    /// </summary>
    /// <remarks>
    /// Note: 
    /// Opacity, AllowsTransparency and WindowStyle are interdependent: 
    /// If you set the Opacity property to a value less than 1, Windows Presentation Foundation (WPF) 
    /// automatically sets the AllowsTransparency property. If the AllowsTransparency property of a window is false, 
    /// the window is a solid rectangle on which you cannot set transparency. 
    /// If you set the Opacity property to a value less than 1, and the WindowStyle property is set to anything “other” than WindowStyle.None, 
    /// an exception is thrown. Conversely, the AllowsTransparency property cannot be true if the WindowStyle property is something “other” than WindowStyle.None. 
    /// Setting AllowsTransparency to true does not imply that you are actually making use of window transparency.
    /// </remarks>
    public class DialogManager : IDialogManager
    {
        private readonly IFileDialog _FileDialog;
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(DialogManager));
        public bool AVMode { get; private set; }

        /// <summary>
        /// Precedence: an explicit argument wins, then an attached debugger forces AVMode, then
        /// BaseArguments.Arguments.AV. AVMode also picks the system file dialog instead of the
        /// touchable one.
        /// </summary>
        public DialogManager(bool? avMode = null)
        {
            if (avMode != null)
            {
                AVMode = avMode.Value;
            }
            else if (Debugger.IsAttached)
            {
                AVMode = true;
            }
            else
            {
                AVMode = BaseArguments.Arguments.AV;
            }

            if (AVMode)
            {
                _FileDialog = new SystemFileDialog();
            }
            else
            {
                _FileDialog = new TouchableFileDialog();
            }
            // The most recently constructed manager is the one registered here.
            UIAdjustments.CurrentThreadDialogManager = this;
        }

        public IFileDialog FileDialog
        {
            get
            {
                return _FileDialog;
            }
        }

        /// <summary>
        /// Show dialog using MDI (transparent) window model.
        /// Here, the presented window is wrapped into a Window, hiding everything except the
        /// dialog itself. In case of AVMode, the dialog is shown without the transparent parent window.
        /// </summary>
        /// <param name="dialog">dialog</param>
        /// <returns>True if the user accepts the dialog, false otherwise</returns>
        /// <remarks>
        /// When using this method, always set the owner of dialog to null. Otherwise, Show() will not return
        /// </remarks>
        public bool? ShowDialog(System.Windows.Window dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            SetOwner(dialog);

            return InternalShowDialog(dialog);
        }

        /// <summary>
        /// Only applies when neither a WPF owner nor a native owner handle is set. It falls back to
        /// the active window, and if there is none, to the desktop window handle.
        /// </summary>
        private static void SetOwner(System.Windows.Window dialog)
        {
            if (!HasOwner(dialog))
            {
                dialog.Owner = UIAdjustments.ActiveWindow;
                if (dialog.Owner == null)
                {
                    var wHelper = new WindowInteropHelper(dialog);
                    wHelper.Owner = NativeMethods.GetDesktopWindow();
                }
            }
        }

        /// <summary>
        /// Show dialog using MDI (transparent) window model.
        /// Here, the presented window is wrapped into a Window, hiding everything except the
        /// dialog itself. 
        /// </summary>
        /// <param name="dialog">dialog</param>
        /// <param name="owner">owner</param>
        /// <returns>True if the user accepts the dialog, false otherwise</returns>
        public bool? ShowDialog(System.Windows.Window dialog, System.Windows.Window owner)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            // A null owner means automatic owner lookup, not "no owner"; a non-null owner replaces
            // any owner already set.
            if (owner == null)
            {
                return ShowDialog(dialog);
            }

            dialog.Owner = owner;
            return InternalShowDialog(dialog);
        }

        /// <summary>
        /// Show dialog using MDI (transparent) window model.
        /// Here, the presented window is wrapped into a Window, hiding everything except the
        /// dialog itself. 
        /// </summary>
        /// <param name="dialog">dialog</param>
        /// <param name="owner">the dialog handle of owner window</param>
        /// <returns>True if the user accepts the dialog, false otherwise</returns>
        public bool? ShowDialog(System.Windows.Window dialog, IntPtr owner)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            // Unlike the other overloads, no fallback owner is looked up here, even for
            // IntPtr.Zero.
            var wHelper = new WindowInteropHelper(dialog);
            wHelper.Owner = owner;
            return InternalShowDialog(dialog);
        }

        /// <summary>
        /// Show dialog by creating the window automatically
        /// Here, the presented window is wrapped into a Window, hiding everything except the
        /// dialog itself. 
        /// </summary>
        /// <typeparam name="T">type of dialog</typeparam>
        /// <param name="viewModel">dialog view model</param>
        /// <param name="ownerViewModel">parent view model</param>
        /// <returns>True if the user accepts the dialog, false otherwise</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public bool? ShowDialog<T>(object viewModel, object ownerViewModel)
            where T : System.Windows.Window
        {
            // T needs a public parameterless constructor, otherwise Activator.CreateInstance
            // throws. A null owner is filled in later by SetOwner.
            System.Windows.Window window = (System.Windows.Window)Activator.CreateInstance(typeof(T));
            window.Owner = FindOwnerWindow(ownerViewModel);

            // Lets the view model close its own window through RequestClose; the handler is
            // removed after the show so the view model does not keep the window referenced.
            EventHandler closeHandler = (a, b) => window.Close();
            var dialogViewModel = viewModel as DialogBaseViewModel;

            if (dialogViewModel != null)
            {
                dialogViewModel.RequestClose += closeHandler;
            }

            window.DataContext = viewModel;
            bool? result = ShowDialog(window);

            // always unregister to make sure not to leak
            if (dialogViewModel != null)
            {
                dialogViewModel.RequestClose -= closeHandler;
                // WPFBUG: calling SetValue() will guarantee that the current value is local and therefore
                // the mechanism that sets the DataContext to DisconnectedItem will not kick in anymore
                // when the window is closed. 
                // http://blogs.msdn.com/b/cashto/archive/2009/06/26/wpf-hack-getting-around-disconnecteditem.aspx
                // http://wpftutorial.net/DataBinding.html#PermissonDeniedAfterDialogCloses
                var finfo = typeof(BindingExpressionBase).GetField("DisconnectedItem", BindingFlags.NonPublic | BindingFlags.Static);
                // If the field cannot be found, this step is skipped and the result is still
                // returned.
                if (finfo != null)
                {
                    var disconnected = finfo.GetValue(null);
                    window.SetValue(Control.DataContextProperty, disconnected);
                }

                // Cleared so that this result is not carried into a later show of the same view
                // model.
                dialogViewModel.DialogResult = null;
            }

            return result;
        }

        /// <summary>
        /// Show dialog using MDI (transparent) window model.
        /// Here, the presented window is wrapped into a Window, hiding everything except the
        /// dialog itself. 
        /// </summary>
        /// <param name="dialog">dialog</param>
        /// <param name="ownerViewModel">parent view model</param>
        /// <returns>True if the user accepts the dialog, false otherwise</returns>
        /// <remarks>
        /// If the parent view model is a dialog view model, its owner is used. 
        /// If that fails as well, the MainWindow is used.
        /// </remarks>
        public bool? ShowDialog(System.Windows.Window dialog, object ownerViewModel)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            // An owner already present, WPF or native, is kept. If FindOwnerWindow returns null,
            // ShowDialog(dialog) still applies the active-window or desktop fallback.
            if (!HasOwner(dialog))
            {
                dialog.Owner = FindOwnerWindow(ownerViewModel);
            }

            return ShowDialog(dialog);
        }

        /// <summary>
        /// The result of a unit test switch on.
        /// Used automatically in MessageBoxService if there is no painting thread available.
        /// Permit return value null - no result available in unit test.
        /// </summary>
        public MessageBoxResult? UnitTestMessageBoxResult
        {
            // This manager never supplies a unit-test result.
            get { return null; }
        }

        public static System.Windows.Window FindOwnerWindow(object viewModel)
        {
            return DialogBaseViewModel.FindOwnerWindow(viewModel);
        }

        /// <summary>
        /// Show dependent on AVMode of DialogManager Window or InternalWindow, using InternalFogWindow.
        /// </summary>
        internal bool? InternalShowDialog(System.Windows.Window dialog)
        {
            // If this attached property is empty, use default value Touch.
            // It is intended to prefer NonTouch in Industrial "entwicklungs" environments, where the
            // developer forget to set this property in the xaml, while developing dialogs.
            // In case of AVMode all dialogs are NonTouch and not MDI :-(, in non AVMode
            // all dialogs are Touch (actually, it is expected to set this property in the xaml).
            // All dialogs untouched by developers are open in non AVMode in Touch mode,
            // by default.
            var displayMode = (DisplayMode)dialog.GetValue(UIAdjustments.DisplayModeProperty);
            // AVMode: no fog window and no topmost, so the dialog can be captured in screenshots;
            // an unset display mode becomes NonTouch instead of Touch.
            if (AVMode)
            {
                dialog.Topmost = false;
                if (displayMode == DisplayMode.NotSet)
                {
                    dialog.SetValue(UIAdjustments.DisplayModeProperty, DisplayMode.NonTouch);
                }
                return CallSpecificShowDialog(dialog);
            }

            if (displayMode == DisplayMode.NotSet)
            {
                dialog.SetValue(UIAdjustments.DisplayModeProperty, DisplayMode.Touch);
            }

            bool? result = null;
            // The blocker is disposed on every exit path, including the early null return.
            using (AltTabBlocker altTabBlocker = new AltTabBlocker())
            {
                // On success the dialog's owner is the new fog window, and the fog window's owner
                // is the dialog's previous owner. Null means the fog could not be activated and
                // the dialog is never shown.
                var success = ActivateFogWindow(dialog);

                if (success == null)
                {
                    return null;
                }

                dialog.Topmost = true;
                dialog.ShowInTaskbar = false;

                EventHandler reactivateHandler = (a, b) =>
                {
                    if (dialog.Topmost)
                    {
                        dialog.Topmost = true;
                    }
                };

                dialog.Activated += reactivateHandler;

                dialog.ResizeMode = ResizeMode.NoResize;
                result = CallSpecificShowDialog(dialog);

                // To allow reerence in ActivateFogWindow
                if (dialog.Owner.Owner != null)
                {
                    // For nested dialogs, ActivateFogWindow hid the enclosing dialog's fog; it is
                    // shown again now that the inner dialog is closed.
                    InternalFogWindow icw = dialog.Owner.Owner.TryFindOwner<InternalFogWindow>();
                    if (icw != null)
                    {
                        icw.Show();
                    }

                    // Re-activating the topmost window of this application is required because:
                    // Uexpectedly the parent windows can be sent to background after fog window deletion
                    if (dialog.Owner.Owner.Activate() == false)
                    {
                        _Logger.Warn("Couldn't activate parent window");
                        dialog.Owner.Owner.Activate();
                    }

                    // The original owner is detached before the fog window is closed.
                    dialog.Owner.Owner = null;
                }

                // Closes this dialog's fog window, not the original owner.
                dialog.Owner.Close();

                dialog.Activated -= reactivateHandler;
            }
            return result;
        }

        /// <summary>
        /// Window instances (as opposed to plain System.Windows.Window) go through their own
        /// InternalShowDialog.
        /// </summary>
        private static bool? CallSpecificShowDialog(System.Windows.Window dialog)
        {
            bool? result;
            var window = dialog as Window;
            if (window != null)
            {
                result = window.InternalShowDialog();
            }
            else
            {
                result = dialog.ShowDialog();
            }
            return result;
        }

        /// <summary>
        /// A native owner handle set through WindowInteropHelper, such as the desktop fallback,
        /// also counts as an owner.
        /// </summary>
        private static bool HasOwner(System.Windows.Window window)
        {
            return window.Owner != null || new WindowInteropHelper(window).Owner != IntPtr.Zero;
        }

        /// <summary>
        /// Puts a new fog window between the dialog and its current owner, and hides the fog of an
        /// enclosing dialog so the dimming does not stack. Returns true after re-parenting the
        /// dialog to the fog, or null if the fog cannot be activated.
        /// </summary>
        private static bool? ActivateFogWindow(System.Windows.Window window)
        {
            InternalFogWindow icw = window.TryFindOwner<InternalFogWindow>();

            InternalFogWindow fog = new InternalFogWindow();
            fog.Owner = window.Owner;
            fog.Show();
            if (icw != null)
            {
                icw.Hide();
            }
            if (fog.IsActive || fog.Activate())
            {
                window.Owner = fog;
                return true;
            }
            fog.Close();
            if (icw != null)
            {
                icw.Show();
            }
            return null;
        }
    }

    /// <summary>
    /// Full-screen, borderless, topmost overlay that dims the windows beneath a touch dialog.
    /// WindowStyle.None is set before AllowsTransparency because transparency is not allowed with
    /// any other style.
    /// </summary>
    internal class InternalFogWindow : System.Windows.Window
    {
        public InternalFogWindow()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            Topmost = true;
            // The resource must resolve to a Color; otherwise the cast throws and no fog window is
            // created.
            Background = new SolidColorBrush((Color)(TryFindResource(InternalKeys.NormalTransparencyColor)));
        }
    }
  
    internal static class WindowExtensions
    {
        /// <summary>
        /// Walks the owner chain upward, starting at the window's owner and never testing the
        /// window itself. Returns the first owner of type T, or null at the end of the chain.
        /// </summary>
        public static T TryFindOwner<T>(this System.Windows.Window window) where T : System.Windows.Window
        {
            System.Windows.Window owner = window.Owner;
            if (owner == null)
            {
                return null;
            }
            T occ = owner as T;
            if (occ != null)
            {
                return occ;
            }
            return owner.TryFindOwner<T>();
        }
    }
}
