using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MiveTra.Base;
using MiveTra.Base.Settings;
using MiveTra.Base.UI;

namespace MiveTra.Connectors.WoodScout.UI
{
  /// <summary>
  /// This class provides a default message view for the diagnose manager. It
  /// shows all current messages in a non-modal window.
  /// </summary>
  public class DefaultDiagnoseMessageDisplay : NotifyPropertyChangedBase, IDiagnoseMessageDisplay
  {
    #region Fields
    /// <summary>
    /// Null while no window is shown. It is created lazily on the first add and cleared again when
    /// the list becomes empty or on shutdown.
    /// </summary>
    private DiagnoseMessageDisplay _MessageWindow;
    private readonly IApplicationSettings _ApplicationSettings;
    private readonly ISynchronizeInvoke _Sync;
    private readonly bool _HideMessageWindow;
    private const string _WindowPositionSettingDescription =
      "This is the position of the DefaultDiagnoseMessageDisplay dialog";
    #endregion

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultDiagnoseMessageDisplay"/> class.
    /// </summary>
    /// <param name="applicationSettings">
    /// A reference to the application settings instance. If this is null, the window position
    /// is not stored persistent.
    /// </param>
    /// <param name="showInstanceName">
    /// If true, the message name is show in the message display, otherwise it is hidden
    /// and only seen if the user hovers it with the cursor.
    /// </param>
    public DefaultDiagnoseMessageDisplay(IApplicationSettings applicationSettings = null,
      bool showInstanceName = false)
      : this(false, applicationSettings, showInstanceName)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultDiagnoseMessageDisplay"/> class.
    /// </summary>
    /// <param name="hideMessageWindow">
    /// A value indicating whether to hide the message window. This is useful for integration
    /// tests.
    /// </param>
    /// <param name="applicationSettings">
    /// A reference to the application settings instance. If this is null, the window position
    /// is not stored persistent.
    /// </param>
    /// <param name="showInstanceName">
    /// If true, the message name is show in the message display, otherwise it is hidden
    /// and only seen if the user hovers it with the cursor.
    /// </param>
    internal DefaultDiagnoseMessageDisplay(bool hideMessageWindow, IApplicationSettings applicationSettings = null,
      bool showInstanceName = false)
    {
      _HideMessageWindow = hideMessageWindow;
      ShowInstanceName = showInstanceName;
      _ApplicationSettings = applicationSettings;
      // Used to marshal AddMessages and RemoveMessages onto the UI thread, because Messages is
      // bound to the window.
      _Sync = new DispatcherWrapper();
      Messages = new ObservableCollection<DiagnoseMessageDisplayInstance>();

      // With the window hidden, no shutdown hooks are registered, so nothing ever calls
      // CloseInternal.
      if (!hideMessageWindow)
      {
        // If the object is disposed or the domain/application is unloaded, we have to remove our
        // reference.
        if (Application.Current != null && Application.Current.MainWindow != null)
        {
          // Prefer the main window's Closed event. The domain unload hook is only a fallback when
          // there is no WPF main window yet.
          Application.Current.MainWindow.Closed += MainWindowClosed;
        }
        else
        {
          if (AppDomain.CurrentDomain != null)
          {
            AppDomain.CurrentDomain.DomainUnload += CurrentDomainDomainUnload;
          }
        }
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether to show the instance name or not. If
    /// it is true the instance name is shown. If not, it is hidden, but visible
    /// by a tool tip.
    /// </summary>
    public bool ShowInstanceName { get; private set; }

    /// <summary>
    /// Restores the saved position from user scope, defaulting to 100,100 when nothing is stored
    /// yet.
    /// </summary>
    private void CreateDisplayWindow()
    {
      _MessageWindow = new DiagnoseMessageDisplay { DataContext = this };
      if (_ApplicationSettings != null)
      {
        _MessageWindow.Top = _ApplicationSettings.GetValue("DefaultDiagnoseMessageDisplay", "Top", Scope.User, 100d);
        _MessageWindow.Left = _ApplicationSettings.GetValue("DefaultDiagnoseMessageDisplay", "Left", Scope.User, 100d);
      }
      _MessageWindow.Show();
    }

    /// <summary>
    /// Unsubscribes first so the main window holds no reference to this instance after shutdown.
    /// </summary>
    private void MainWindowClosed(object sender, EventArgs e)
    {
      if (Application.Current != null && Application.Current.MainWindow != null)
      {
        Application.Current.MainWindow.Closed -= MainWindowClosed;
      }
      CloseInternal();
    }

    private void CurrentDomainDomainUnload(object sender, EventArgs e)
    {
      if (AppDomain.CurrentDomain != null)
      {
        AppDomain.CurrentDomain.DomainUnload -= CurrentDomainDomainUnload;
      }
      CloseInternal();
    }

    /// <summary>
    /// Saves the position before the window is closed and nulled, because afterwards Top and Left
    /// are gone. The position is only saved if a window currently exists.
    /// </summary>
    private void CloseInternal()
    {
      if (_ApplicationSettings != null && _MessageWindow != null)
      {
        _ApplicationSettings.SetValue("DefaultDiagnoseMessageDisplay", "Top", Scope.User, _MessageWindow.Top,
                                      _WindowPositionSettingDescription);
        _ApplicationSettings.SetValue("DefaultDiagnoseMessageDisplay", "Left", Scope.User, _MessageWindow.Left,
                                      _WindowPositionSettingDescription);
      }

      Messages.Clear();
      if (!_HideMessageWindow && _MessageWindow != null)
      {
        _MessageWindow.Close();
        _MessageWindow = null;
      }
    }

    /// <summary>
    /// Gets a list of messages currently displayed by the message display instance.
    /// This value is always not null, but may contain zero messages.
    /// </summary>
    public ObservableCollection<DiagnoseMessageDisplayInstance> Messages { get; private set; }


    private RelayCommand _UserAcknowledgeCommand;

    /// <summary>
    /// Gets the command to acknowledge a message that requires user action
    /// to be removed.
    /// </summary>
    public RelayCommand UserAcknowledgeCommand
    {
      // Created lazily once, so bindings and ChangeCanExecute calls always refer to the same
      // command.
      get
      {
        return _UserAcknowledgeCommand ?? (_UserAcknowledgeCommand = new RelayCommand(UserAcknowledge,
                                                                                      CanUserAcknowledge));
      }
    }

    /// <summary>
    /// Enabled only while at least one pulse message is shown. Non-pulse messages cannot be
    /// acknowledged by the user.
    /// </summary>
    private bool CanUserAcknowledge(object parameter)
    {
      // We can acknowledge user info messages
      return Messages.Where(m => m.NativeMessage.IsPulse).Any();
    }

    /// <summary>
    /// Only raises OfflineConfirmAll. The pulse messages stay in the list until the handler calls
    /// RemoveMessages for them.
    /// </summary>
    private void UserAcknowledge(object parameter)
    {
      // We emulate the "OfflineConfirmAll" command here.
      OnConfirmAll();
    }

    private bool _IsCloseEnabled;

    /// <summary>
    /// Gets or sets a value indicating whether closing the window and removal of all displayed (non-pulse) messages
    /// is enabled. A message is shown indicating this situation to the user.
    /// </summary>
    public bool IsCloseEnabled
    {
      get { return _IsCloseEnabled; }
      set
      {
        if (_IsCloseEnabled != value)
        {
          _IsCloseEnabled = value;
          RaisePropertyChanged(() => IsCloseEnabled);
        }
      }
    }


    #endregion

    #region Methods
    /// <summary>
    /// Adds the messages to the view of active message list. In the case that there is no exsisting
    /// message window, one will be created.
    /// </summary>
    /// <param name="messages">The messages.</param>
    public void AddMessages(IEnumerable<IDiagnoseMessage> messages)
    {
      if (messages == null)
        throw new ArgumentNullException("messages");

      // BeginInvoke is asynchronous, so the caller may return before the messages appear. The
      // enumerable is read later on the UI thread.
      if (_Sync.InvokeRequired)
      {
        _Sync.BeginInvoke(new Action<IEnumerable<IDiagnoseMessage>>(InternalAddMessages), new object[] { messages });
        return;
      }

      InternalAddMessages(messages);
    }

    private void InternalAddMessages(IEnumerable<IDiagnoseMessage> messages)
    {
      foreach (var message in messages)
      {
        Messages.Add(new DiagnoseMessageDisplayInstance(message));
      }

      // Shows the window only after the messages have been added, so it opens with content.
      if (_MessageWindow == null && !_HideMessageWindow)
        CreateDisplayWindow();

      UserAcknowledgeCommand.ChangeCanExecute();
      // Closing is allowed only when every shown message is a pulse message. An empty list also
      // counts as closable.
      IsCloseEnabled = !Messages.Any(m => !m.NativeMessage.IsPulse);
    }

    /// <summary>
    /// Removes the specified messages from the list of active messages displayed on
    /// the message window.
    /// </summary>
    /// <param name="messages">The messages.</param>
    public void RemoveMessages(IEnumerable<IDiagnoseMessage> messages)
    {
      if (messages == null)
        throw new ArgumentNullException("messages");


      if (_Sync.InvokeRequired)
      {
        _Sync.BeginInvoke(new Action<IEnumerable<IDiagnoseMessage>>(InternalRemoveMessages), new object[] { messages });
        return;
      }

      InternalRemoveMessages(messages);
    }

    private void InternalRemoveMessages(IEnumerable<IDiagnoseMessage> messages)
    {
      foreach (var message in messages)
      {
        var copyOfMessageToRemove = message;
        // Matches by reference, not by Id, so only the same model instance is removed. If nothing
        // matches, Remove(null) removes nothing.
        Messages.Remove(Messages.FirstOrDefault(m => ReferenceEquals(m.NativeMessage, copyOfMessageToRemove)));
      }
      UserAcknowledgeCommand.ChangeCanExecute();
      IsCloseEnabled = !Messages.Any(m => !m.NativeMessage.IsPulse);

      // If we have no messages left, we disable the display.

      if (Messages.Count == 0 && !_HideMessageWindow && _MessageWindow != null)
      {
        // When the window is already closing, because its Closing handler triggered the
        // acknowledge, calling Close again is skipped. Only the reference is dropped.
        if (!_MessageWindow.IsClosing)
        {
          _MessageWindow.Close();
        }
        _MessageWindow = null;
      }
    }

    /// <summary>
    /// Occurs when the message(s) were confirmed by the user.
    /// </summary>
    public event EventHandler OfflineConfirmAll;

    /// <summary>
    /// Copy-free null check. Handlers are invoked on the UI thread when raised through the command.
    /// </summary>
    private void OnConfirmAll()
    {
      if (OfflineConfirmAll != null)
        OfflineConfirmAll(this, EventArgs.Empty);
    }
    #endregion
  }
}
