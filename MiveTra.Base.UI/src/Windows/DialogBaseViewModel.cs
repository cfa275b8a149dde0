/*
 * Base view model for dialogs. A lazily built close command sets DialogResult to false and raises
 * RequestClose, so a bound window can close itself, and subclasses can override OnRequestClose and
 * CanClose. Each DialogResult assignment is logged and raised as a property change. The obsolete
 * Show helpers create a window of the given type, give it an owner and this view model as
 * DataContext, then show it; owner lookup goes through FindOwnerWindow, which ShowMessageBox also
 * uses.
 */
using System;
using System.Linq;
using System.Windows;

using MiveTra.Base.UI.Utils;

namespace MiveTra.Base.UI.Windows
{
    /// <summary>
    /// View model for a dialog. 
    /// </summary>
    public abstract class DialogBaseViewModel : NotifyPropertyChangedBase
    {
        #region "Commands"

        private RelayCommand _CloseCommand;
        public RelayCommand CloseCommand
        {
            get
            {
                // Created on first access; later reads return the same instance, so CanClose stays
                // wired to one command.
                if (_CloseCommand == null)
                {
                    _CloseCommand =
                      new RelayCommand((param) => this.OnRequestClose(param),
                                       (param) => this.CanClose(param));
                }
                return _CloseCommand;
            }
        }
        #endregion


        #region "Events"
        public event EventHandler RequestClose;
        #endregion


        #region "Methods"
        protected virtual void OnRequestClose(object parameter)//lint:ok
        {
            DialogResult = false; //Set DialogResult --> Window will be closed
            // Raised after DialogResult is set, so handlers already see false.
            if (RequestClose != null) RequestClose(this, EventArgs.Empty);
        }

        protected virtual bool CanClose(object parameter)//lint:ok
        {
            // Default lets every close through; override to block it.
            return true;
        }
        #endregion


        #region "DialogResult"
        private System.Nullable<bool> _DialogResult;

        public System.Nullable<bool> DialogResult
        {
            get { return _DialogResult; }
            set
            {
                _DialogResult = value;
                _Logger.DebugIfEnabled(() => "DialogResult set to (" + _DialogResult + ")");
                // Raised on every assignment, even when the value is unchanged.
                RaisePropertyChanged(() => DialogResult);
            }
        }
        #endregion


        #region "Show dialog"
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [Obsolete("Use DialogManager instead, Function will be removed in Release 0.23")]
        public System.Nullable<bool> ShowDialog<T>(object ownerViewModel) where T : Window
        {
            // T needs a public parameterless constructor, otherwise CreateInstance throws.
            Window window = (Window)System.Activator.CreateInstance(typeof(T));

            window.Owner = FindOwnerWindow(ownerViewModel);
            window.DataContext = this;

            // Cast so that a ShowDialog declared on Dialog is called instead of the one on Window.
            Dialog dialog = window as Dialog;

            if (dialog != null)
                return dialog.ShowDialog();

            return window.ShowDialog();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [Obsolete("Use DialogManager instead, Function will be removed in Release 0.23")]
        public void Show<T>(object ownerViewModel) where T : Window
        {
            Window window = (Window)System.Activator.CreateInstance(typeof(T));

            window.Owner = FindOwnerWindow(ownerViewModel);
            window.DataContext = this;
            window.Show();
        }


        public MessageBoxResult ShowMessageBox(string message)
        {
            return MessageBox.Show(FindOwnerWindow(this), message);
        }

        /// <summary>
        /// Owner search order: a window bound directly to the view model, then the first window
        /// holding any descendant bound to it, then the active window; null without a current
        /// Application.
        /// </summary>
        public static Window FindOwnerWindow(object viewModel)
        {
            if (Application.Current != null && Application.Current.Windows != null)
            {
                if (viewModel != null)
                {
                    // SingleOrDefault throws if two windows share this DataContext.
                    var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.DataContext == viewModel);

                    if (owner != null)
                        return owner;

                    // Returns on the first match, in the order of Application.Current.Windows.
                    foreach (var window in Application.Current.Windows.OfType<Window>()
                                      .SelectMany(
                                          window => window.FindChildren<FrameworkElement>(), (window, frameworkElement) => new { window, frameworkElement })
                                      .Where(a => a.frameworkElement.DataContext == viewModel)
                                      .Select(a => a.window))
                        return window;
                }

                // Reached for a null view model or no match; throws if more than one window
                // reports IsActive.
                return Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            }
            return null;
        }
        #endregion
    }
}
