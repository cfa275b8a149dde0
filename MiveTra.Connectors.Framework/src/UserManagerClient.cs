/*
 * Implements the user manager by mirroring the current user, the user list and privilege answers
 * from a local user-management service through a duplex client proxy. In AV mode, chosen by
 * argument, an attached debugger or a command-line flag, a fixed local user is used, every
 * privilege is granted and no proxy is created. Otherwise a startup user from machine settings
 * serves until the proxy connects. Then the current user and all users are pulled and UserChanged
 * is raised. Privilege answers are cached by namespace and privilege id, and the cache is emptied
 * on each user change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using static MiveTra.Base.BaseArguments;
using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Base.Settings;
using MiveTra.Connectors.Framework.Contracts;
using UserInfo = MiveTra.Base.Interfaces.UserInfo;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// Callbacks may run concurrently on service threads, so the privilege cache uses explicit
    /// locks and events are marshalled through _Sync.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class UserManagerClient : IUserManager, IUserManagementCallback, IDisposable
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof (UserManagerClient));
        private readonly ISettingsManager _SettingsManager;
        private IEnumerable<UserInfo> _AllUsers;
        private IClientProxy<IUserManagement> _ClientProxy;
        private ExternalUserInfo _CurrentUser;
        private readonly ISynchronizeInvoke _Sync;
        /// <summary>
        /// Shared by CurrentUser and AllUsers, so at most one of them asks the proxy to come
        /// online.
        /// </summary>
        private bool _TryCalled;
        private readonly bool _AvMode;
        /// <summary>
        /// A two-level cache: each namespace maps to a Hashtable of privilege id to bool, both
        /// case-insensitive. The outer table is locked through _PrivilegeCacheSync, and each inner
        /// table by locking itself.
        /// </summary>
        private readonly Hashtable _PrivilegeCache = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private readonly object _PrivilegeCacheSync = new object();

        public UserManagerClient(ISettingsManager settingsManager, ISynchronizeInvoke sync, bool? avMode = null)
            : this(settingsManager, sync, avMode, null)
        {
        }

        /// <summary>
        /// An explicit avMode wins. Without one, a debugger forces AV mode, and otherwise the AV
        /// command-line argument decides. A null settingsManager or sync throws.
        /// </summary>
        internal UserManagerClient(ISettingsManager settingsManager, ISynchronizeInvoke sync, bool? avMode, IClientProxy<IUserManagement> clientChannel)
        {
            if (settingsManager == null)
            {
                throw new ArgumentNullException("settingsManager");
            }
            this._SettingsManager = settingsManager;

            if (sync == null)
            {
                throw new ArgumentNullException("sync");
            }

            // simple av mode here
            if (avMode.HasValue)
            {
                this._AvMode = avMode.Value;
            }
            else if (Debugger.IsAttached)
            {
                this._AvMode = true;
            }
            else
            {
                this._AvMode = Arguments.AV;
            }


            string userName;
            int groupId;
            int secLevel;
            
            if (this._AvMode)
            {
                userName = "hgservice";
                groupId = 0;
                secLevel = 5;
            }
            else
            {
                // Without stored settings the startup user is "machine" with group 2 and security
                // level 2.
                userName = this._SettingsManager.GetGlobalValue("UserManagement", "StartupFrameworkUser", Scope.Machine, "machine");
                groupId = this._SettingsManager.GetGlobalValue("UserManagement", "StartupFrameworkGroupId", Scope.Machine, 2);
                secLevel = this._SettingsManager.GetGlobalValue("UserManagement", "StartupFrameworkSecurityLevel", Scope.Machine, 2);
            }

            this._CurrentUser = new ExternalUserInfo(userName, groupId, secLevel);

            // AllUsers holds just the startup user until the service supplies the real list, so it
            // is never empty before connecting.
            this._AllUsers = new List<UserInfo>() {this._CurrentUser};

            this._Sync = sync;
            
            // In AV mode _ClientProxy stays null. Members that use it either check _AvMode or null
            // first, or run only from proxy events.
            if (!this._AvMode)
            {
                this._ClientProxy = clientChannel ?? new ClientProxy<IUserManagement>(_Logger, this);
                this._ClientProxy.Connected += ClientProxyConnected;
                this._ClientProxy.ClosingConnection += ClientProxyClosingConnection;

                this._ClientProxy.Init(SearchStrategy.IdleForever, ServiceHostHelper.DefaultBinding(BindingTimeouts.ShortTimeouts), new MetadataSearchOptions { OnlyLocal = true }, ReconnectTimer.Local);
            }
        }

        void IUserManagementCallback.UserChanged()
        {
            // The refresh runs on a task, so the service's callback thread returns at once. If
            // TryCall fails, the previous user is kept, but the cache is still cleared and
            // UserChanged still raised.
            Task.Factory.StartNew(() =>
                                      {
                                          this._CurrentUser = this._ClientProxy.TryCall(
                                              proxy => new ExternalUserInfo(proxy.CurrentUser()),
                                              () => this._CurrentUser);

                                          this.OnUserChanged();
                                      });
        }

        public UserInfo CurrentUser
        {
            get
            {
                if (_AvMode)
                {
                    return _CurrentUser;
                }
                else
                {
                    // While the user has not come from the framework, the first read calls
                    // IsOnline(true), and later reads just return the stored user.
                    if (!_CurrentUser.DataFromFramework  && !_TryCalled)
                    {
                        this._ClientProxy.IsOnline(true);
                        _TryCalled = true;
                    }
                    return _CurrentUser;
                }
            }
        }

        public IEnumerable<UserInfo> AllUsers
        {
            get
            {
                if (_AvMode)
                {
                    return _AllUsers;
                }
                else
                {
                    // Only the first entry is checked. An entry that is not an ExternalUserInfo
                    // skips the online attempt.
                    var tmp = _AllUsers.FirstOrDefault() as ExternalUserInfo;

                    if (tmp != null && !tmp.DataFromFramework && !_TryCalled)
                    {
                        this._ClientProxy.IsOnline(true);
                        _TryCalled = true;

                    }

                    return _AllUsers;
                }
            }
        }

        public bool HasPrivilege(string assemblyNamespace, string privilegeId)
        {
            if (_AvMode)
            {
                return true;
            }

            Hashtable tmp;
            lock (_PrivilegeCacheSync)
            {
                // Checking and adding under one lock stops two threads from creating separate
                // tables for the same namespace.
                if (_PrivilegeCache.ContainsKey(assemblyNamespace))
                {
                    tmp = (Hashtable)_PrivilegeCache[assemblyNamespace];
                }
                else
                {
                    tmp = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    _PrivilegeCache.Add(assemblyNamespace, tmp);
                }
            }

            lock (tmp)
            {
                if (tmp.ContainsKey(privilegeId))
                {
                    return (bool)tmp[privilegeId];
                }
            }
            
            // dirtyResult marks the fallback path. A failed call denies the privilege but is not
            // cached, so the next call retries. For example, with the service offline the method
            // returns false and leaves the table untouched; once online, the real answer is
            // stored.
            bool dirtyResult = false;
            var result = this._ClientProxy.TryCall(
                proxy => proxy.HasPrivilege(new PrivilegeRequest { AssemblyNamespace = assemblyNamespace, PrivilegeId = privilegeId }).Allowed,
                () =>
                    {
                        dirtyResult = true;
                        return false;
                    });

            if (!dirtyResult)
            {
                lock (tmp)
                {
                    tmp[privilegeId] = result;
                }
            }
            return result;
        }


        public event EventHandler UserChanged;

        private void ClientProxyConnected(object sender, ClientProxyEventArgs<IUserManagement> e)
        {
            e.Proxy.RegisterCallback();
            this._CurrentUser = new ExternalUserInfo(e.Proxy.CurrentUser());
            // Select is lazy, so each enumeration of AllUsers builds new ExternalUserInfo objects
            // from the list fetched here.
            this._AllUsers = e.Proxy.AllUsers().Select(u => new ExternalUserInfo(u));
            this.OnUserChanged();
        }

        /// <summary>
        /// Static because it touches no instance state. Unlike the connect handler, it leaves the
        /// current user and the cache as they are.
        /// </summary>
        private static void ClientProxyClosingConnection(object sender, ClientProxyEventArgs<IUserManagement> e)
        {
            if (!e.IsFaulted)
            {
                e.Proxy.UnregisterCallback();
            }
        }

        private void OnUserChanged()
        {
            // The cache is cleared before handlers run, so HasPrivilege calls made from a handler
            // are answered for the new user.
            lock (_PrivilegeCacheSync)
            {
                _PrivilegeCache.Clear();
            }

            var h = UserChanged;
            if (h != null)
            {
                // Marshals only when the caller is off the sync object's thread, and BeginInvoke
                // does not wait. Otherwise handlers run synchronously here.
                if (_Sync != null && _Sync.InvokeRequired)
                {
                    _Sync.BeginInvoke(h, new object[] { this, EventArgs.Empty });
                }
                else
                {

                    h(this, EventArgs.Empty);
                }
            }
        }
 
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // In AV mode there is no proxy, so disposing does nothing. The handlers are detached
            // before the proxy is disposed.
            if (disposing && this._ClientProxy != null)
            {
                this._ClientProxy.Connected -= ClientProxyConnected;
                this._ClientProxy.ClosingConnection -= ClientProxyClosingConnection;
                this._ClientProxy.Dispose();
                this._ClientProxy = null;
            }
        }
    }
}
