/*
 * Keeps a process-wide registry of the client sessions served by each WCF host, so that any
 * service instance derived from ServiceBase can list, inspect, ping, kill or resync the sessions
 * of its own host through IRemoteDebug. The constructor registers the current session's
 * RemoteDebugInfo under OperationContext.Current.Host, and Dispose marks it disconnected while
 * keeping a bounded tail of offline entries for inspection. Every remote-debug call resolves
 * session ids against the calling host's list and, where needed, forwards to the ServiceInstance
 * stored in the entry. Shared state is guarded by _AllClientsSync for the dictionary and by each
 * per-host list's own lock; when both are held, _AllClientsSync is always taken first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using MiveTra.Base.Logging;
using MiveTra.Base.Services.Contracts;

namespace MiveTra.Base.Services
{
    public abstract class ServiceBase : IRemoteDebug, IDisposable
    {
        #region Members
        /// <summary>
        /// Guards _AllClients across all service instances; each per-host list is locked separately
        /// on the list object itself.
        /// </summary>
        private static readonly object _AllClientsSync = new object();
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof (ServiceBase));
        private const int _MaxSizeOfHistoryEntries = 1000;
        private const int _MaxSizeOfOfflineClients = 25;
        /// <summary>
        /// The entry registered for this instance's session; it stays null when the instance is
        /// created outside a WCF operation, so the Attach methods and LogUnhandledError require
        /// construction inside a call.
        /// </summary>
        private readonly RemoteDebugInfo _CurrentData;
        // dictionary of all connected clients. The key is the host, the value is a list of all clients 
        // connected with that host.
        private static readonly Dictionary<ServiceHostBase, List<RemoteDebugInfo>> _AllClients = new Dictionary<ServiceHostBase, List<RemoteDebugInfo>>();
        /// <summary>
        /// Counts calls to the protected stubs that always throw.
        /// </summary>
        private int _InvalidCalls = 0;
        #endregion

        #region Constructor
        protected ServiceBase()
        {
            // Instances created without an operation context are not registered at all.
            if (OperationContext.Current != null)
            {
                // get list of clients of the current host
                List<RemoteDebugInfo> clients;
                // Finding or creating the host's list and adding it must happen under the same
                // lock so two first sessions on a host cannot create two lists.
                lock (_AllClientsSync)
                {
                    if (_AllClients.ContainsKey(OperationContext.Current.Host))
                    {
                        clients = _AllClients[OperationContext.Current.Host];
                    }
                    else
                    {
                        clients = new List<RemoteDebugInfo>();
                        _AllClients.Add(OperationContext.Current.Host, clients);
                    }
                }

                // add the current client
                lock (clients)
                {
                    _CurrentData = MakeRemoteDate();
                    clients.Add(_CurrentData);
                }
            }
            
        }

        /// <summary>
        /// Must run inside an operation, since every field except the timestamps comes from
        /// OperationContext.Current; the entry keeps a reference to this instance and its channel,
        /// which DisposeInternal clears on disconnect.
        /// </summary>
        private RemoteDebugInfo MakeRemoteDate()
        {
            var result = new RemoteDebugInfo();
            result.SessionId = OperationContext.Current.SessionId;
            result.IsConnected = true;
            result.ServiceInstance = this;
            result.ConnectedTime = DateTime.UtcNow;
            result.LocalAddress = OperationContext.Current.Channel.LocalAddress.Uri;
            result.InnerChannel = OperationContext.Current.Channel;
            // HistoryEntries is taken from HistoryEntriesInternal, the list that
            // AttachHistoryEntriesForRemoteDebugging appends to and trims under that list's own
            // lock.
            result.HistoryEntries = result.HistoryEntriesInternal;
            return result;
        }

        #endregion

        #region Methods
        protected void AttachCallbackContextForRemoteDebugging(CallOrderedContext context)
        {
            _CurrentData.CallbackContext = context;
        }
        #endregion

        #region Properties
        protected RemoteDebugInfoBase RemoteDebuggingInfo
        {
            get { return _CurrentData; }
        }
        #endregion

        #region Methods
        protected void AttachHistoryEntriesForRemoteDebugging(IEnumerable<string> entries)
        {
            // Keeps only the newest 1000 lines: with 990 stored and 20 added the count is 1010, so
            // the first 10 are removed.
            lock (_CurrentData.HistoryEntriesInternal)
            {
                _CurrentData.HistoryEntriesInternal.AddRange(entries);
                if (_CurrentData.HistoryEntriesInternal.Count > _MaxSizeOfHistoryEntries)
                {
                    _CurrentData.HistoryEntriesInternal.RemoveRange(0, _CurrentData.HistoryEntriesInternal.Count - _MaxSizeOfHistoryEntries);
                }
            }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Marks this session's entry disconnected in the shared registry; managed cleanup only,
        /// nothing is done when called with false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Inside a call the host and session id come from the current operation and the
                // session is recorded as not faulted.
                if (OperationContext.Current != null)
                {
                    // get list of clients of the current host
                    lock (_AllClientsSync)
                    {
                        if (_AllClients.ContainsKey(OperationContext.Current.Host))
                        {
                            var clients = _AllClients[OperationContext.Current.Host];
                            DisposeInternal(OperationContext.Current.Host, clients, OperationContext.Current.SessionId, false);
                        }
                    }
                }
                else
                {
                    // This happens if Dispose() is not called within a WCF context. It happens on faulted channels.
                    // So figure out correct instance()
                    lock (_AllClientsSync)
                    {
                        // Without a context the host is unknown, so every host's list is scanned
                        // for the one holding this instance's entry, and the session is recorded
                        // as faulted.
                        var kvp = _AllClients.FirstOrDefault(i => i.Value.Contains(_CurrentData));
                        if (kvp.Value != null)
                        {
                            DisposeInternal(kvp.Key, kvp.Value, _CurrentData.SessionId, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callers must hold _AllClientsSync, because the last step may remove the host from
        /// _AllClients; the list lock is taken inside it, matching the lock order used elsewhere.
        /// </summary>
        private static void DisposeInternal(ServiceHostBase serviceHost, List<RemoteDebugInfo> clients, string sessionId, bool isFaulted)
        {
            // remove client from internal list
            lock (clients)
            {
                // Only a still-connected entry with the session id is matched, so a repeated
                // Dispose finds nothing and leaves the first DisconnectedTime intact.
                var client = clients.FirstOrDefault(c => c.IsConnected && string.CompareOrdinal(c.SessionId, sessionId) == 0);
                if (client != null)
                {
                    client.IsConnected = false;
                    client.DisconnectedTime = DateTime.UtcNow;
                    // Dropping the instance, channel and callback references lets them be
                    // collected while the entry itself stays listed for inspection.
                    client.ServiceInstance = null;
                    client.InnerChannel = null;
                    client.CallbackContext = null;
                    // Once faulted, an entry stays faulted; a later clean dispose cannot reset a
                    // flag set by LogUnhandledError.
                    if (!client.IsFaulted)
                    {
                        client.IsFaulted = isFaulted;
                    }
                }

                // remove too many offline clients
                if (clients.Count(c => !c.IsConnected) > _MaxSizeOfOfflineClients)
                {
                    clients.Remove(clients.First(c => !c.IsConnected));
                }

                // maybe remove host
                if (clients.Count == 0)
                {
                    // A host leaves the registry only when its list is empty.
                    _AllClients.Remove(serviceHost);
                }
            }
        }
        #endregion

        #region IRemoteDebug Members
        /// <summary>
        /// Returns a snapshot array so the caller can enumerate without holding the list lock; an
        /// unknown host yields an empty array and a call outside an operation yields null.
        /// </summary>
        IEnumerable<RemoteDebugInfo> IRemoteDebug.Clients()
        {
            if (OperationContext.Current != null)
            {
                List<RemoteDebugInfo> clients;
                lock (_AllClientsSync)
                {
                    if (_AllClients.ContainsKey(OperationContext.Current.Host))
                    {
                        clients = _AllClients[OperationContext.Current.Host];
                    }
                    else
                    {
                        clients = new List<RemoteDebugInfo>();
                    }
                }

                lock (clients)
                {
                    return clients.ToArray();
                }
            }
            return null;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Like the other protected stubs of the same name, this always logs at fatal level and
        /// throws; the real behaviour is reachable only through the explicit IRemoteDebug member.
        /// </summary>
        protected IEnumerable<RemoteDebugInfo> Clients()
        {
            _InvalidCalls++;
            _Logger.FatalFormat("Don't call this method");
            throw new InvalidOperationException("This is not possible");
        }

        /// <summary>
        /// Returns every entry of the current host whose session id matches ordinally, connected or
        /// not, as an array copied under the list lock; it reads OperationContext.Current without a
        /// null check, so callers check it first.
        /// </summary>
        private IEnumerable<RemoteDebugInfo> GetSessions(IEnumerable<string> sessionIds)
        {
            List<RemoteDebugInfo> clients;
            lock (_AllClientsSync)
            {
                if (_AllClients.ContainsKey(OperationContext.Current.Host))
                {
                    clients = _AllClients[OperationContext.Current.Host];
                }
                else
                {
                    clients = new List<RemoteDebugInfo>();
                }
            }

            lock (clients)
            {
                return clients.Where(c => sessionIds.Contains(c.SessionId, StringComparer.Ordinal)).ToArray();
            }
        }

        private RemoteDebugInfo GetSession(string sessionId)
        {
            var sessions = GetSessions(new[] {sessionId});
            // The same session id can appear in several entries, so a connected one is preferred,
            // otherwise the first in list order; null when none matches.
            return sessions.FirstOrDefault(c => c.IsConnected) ?? sessions.FirstOrDefault();
        }
        #endregion

        #region IRemoteDebug Members
        void IRemoteDebug.KillSessions(IEnumerable<string> sessionIds)
        {
            if (OperationContext.Current != null)
            {
                // Sessions are resolved on the calling thread because OperationContext.Current is
                // only available there; the closes then run on a background task so the caller
                // does not wait up to five seconds per channel.
                var actualSessions = GetSessions(sessionIds);
                Task.Factory.StartNew(() =>
                {
                    KillSessionsInternal(actualSessions);
                });
            }
        }

        /// <summary>
        /// Failures on one session are caught so the loop continues with the remaining sessions.
        /// </summary>
        private static void KillSessionsInternal(IEnumerable<RemoteDebugInfo> sessions)
        {
            foreach (var session in sessions)
            {
                try
                {
                    if (session.InnerChannel != null)
                    {
                        session.InnerChannel.Close(TimeSpan.FromSeconds(5));
                        _Logger.WarnFormat("Session {0} was killed", session.SessionId);
                    }
                }
                catch (ObjectDisposedException)
                {
                    _Logger.WarnFormat("Can't kill session {0}, it is already disposed", session.SessionId);
                }
                catch (TimeoutException)
                {
                    // InnerChannel is checked again because DisposeInternal can set it to null
                    // while the close is in progress.
                    if (session.InnerChannel != null)
                    {
                        session.InnerChannel.Abort();
                        _Logger.WarnFormat("Session {0} was aborted", session.SessionId);
                    }
                }
                catch (CommunicationException)
                {
                    if (session.InnerChannel != null)
                    {
                        session.InnerChannel.Abort();
                        _Logger.WarnFormat("Session {0} was aborted", session.SessionId);
                    }
                }
            }
        }

        protected void KillSessions(IEnumerable<string> sessionIds)
        {
            _InvalidCalls++;
            if (sessionIds != null)
            {
                _Logger.FatalFormat("Don't call this method with session {0}", string.Join(", ", sessionIds));
            }
            throw new InvalidOperationException("This is not possible");
        }
        #endregion

        #region IRemoteDebug Members
        void IRemoteDebug.ClearAndSyncSessions(IEnumerable<string> sessionIds)
        {
            if (OperationContext.Current != null)
            {
                // Entries of disconnected sessions have null CallbackContext and ServiceInstance
                // and are skipped; SyncSession runs on whichever instance owns each session, not
                // on this one.
                var sessions = GetSessions(sessionIds);

                // ReSharper disable once PossibleMultipleEnumeration
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var session in sessions)
                {
                    if (session.CallbackContext != null)
                    {
                        session.CallbackContext.Clear();
                    }
                    if (session.ServiceInstance != null)
                    {
                        session.ServiceInstance.SyncSession();
                    }
                }
            }
        }
        #endregion

        #region Protected methods
        protected void ClearAndSyncSessions(IEnumerable<string> sessionIds)
        {
            _InvalidCalls++;
            if (sessionIds != null)
            {
                _Logger.FatalFormat("Don't call this method with session {0}", string.Join(", ", sessionIds));
            }
            throw new InvalidOperationException("This is not possible");
        }
        #endregion

        #region IRemoteDebug Members
        /// <summary>
        /// Returns one flag per id, in input order: true only when the preferred entry still has a
        /// channel in the Opened state, so ids ["a","b"] with "a" open and "b" unknown give [true,
        /// false].
        /// </summary>
        IEnumerable<bool> IRemoteDebug.PingClients(IEnumerable<string> sessionIds)
        {
            if (sessionIds == null)
            {
                throw new ArgumentNullException("sessionIds");
            }

            if (OperationContext.Current != null)
            {
                var result = new List<bool>();
                foreach (var sessionId in sessionIds)
                {
                    var session = GetSession(sessionId);
                    if (session != null && session.InnerChannel != null)
                    {
                        result.Add(session.InnerChannel.State == CommunicationState.Opened);
                    }
                    else
                    {
                        result.Add(false);
                    }
                }
                return result;
            }
            return null;
        }

        protected IEnumerable<bool> PingClients(IEnumerable<string> sessionIds)
        {
            _InvalidCalls++;
            if (sessionIds != null)
            {
                _Logger.FatalFormat("Don't call this method with session {0}", string.Join(", ", sessionIds));
            }
            throw new InvalidOperationException("This is not possible");
        }


        IEnumerable<string> IRemoteDebug.Commands(string sessionId)
        {
            // A null or empty id targets this instance's own overridable command list.
            if (string.IsNullOrEmpty(sessionId))
            {
                return Commands();
            }

            if (OperationContext.Current != null)
            {
                var client = GetSession(sessionId);
                // An entry of a disconnected session has no ServiceInstance, so the result is
                // null.
                if (client != null && client.ServiceInstance != null)
                {
                    return client.ServiceInstance.Commands();
                }
            }
            return null;
        }


        string IRemoteDebug.RunCommand(string sessionId, string command)
        {
            // A null or empty id runs the command on this instance; otherwise it runs on the
            // service instance that owns the named session.
            if (string.IsNullOrEmpty(sessionId))
            {
                return RunCommand(command);
            }

            if (OperationContext.Current != null)
            {
                var client = GetSession(sessionId);
                if (client != null && client.ServiceInstance != null)
                {
                    return client.ServiceInstance.RunCommand(command);
                }
            }
            return null;
        }


        /// <summary>
        /// Yields one item per id, in input order, with null where the session is unknown, has no
        /// channel, or the host has no StatisticBehavior.
        /// </summary>
        public virtual IEnumerable<StatisticsInfo> Statistics(IEnumerable<string> sessionIds)
        {
            if (sessionIds == null)
            {
                throw new ArgumentNullException("sessionIds");
            }

            if (OperationContext.Current != null)
            {
                var result = new List<StatisticsInfo>();
                foreach (var sessionId in sessionIds)
                {
                    var client = GetSession(sessionId);
                    if (client == null)
                    {
                        result.Add(null);
                    }
                    else
                    {
                        var behavior = OperationContext.Current.Host.Description.Behaviors.Find<StatisticBehavior>();
                        if (behavior != null && client.InnerChannel != null)
                        {
                            // Statistics are keyed by the session's local address plus its
                            // channel's hash code, so the lookup only works while the channel
                            // reference is still held.
                            result.Add(behavior.FindStatisticsForUrl(client.LocalAddress, client.InnerChannel.GetHashCode()));
                        }
                        else
                        {
                            result.Add(null);
                        }
                    }
                }
                return result;
            }
            return null;
        }

        public virtual void ClearStatistics(IEnumerable<string> sessionIds)
        {
            if (sessionIds == null)
            {
                throw new ArgumentNullException("sessionIds");
            }

            if (OperationContext.Current != null)
            {
                foreach (var sessionId in sessionIds)
                {
                    var client = GetSession(sessionId);
                    if (client != null)
                    {
                        // Uses the same address and channel hash key as Statistics, so only
                        // sessions still holding a channel can be cleared.
                        var behavior = OperationContext.Current.Host.Description.Behaviors.Find<StatisticBehavior>();
                        if (behavior != null && client.InnerChannel != null)
                        {
                            behavior.ClearStatistic(client.LocalAddress, client.InnerChannel.GetHashCode());
                        }
                    }
                }
            }
        }
        #endregion

        #region IRemoteDebug Members
        public DateTime ServerTimeUtc()
        {
            return DateTime.UtcNow;
        }
        #endregion

        #region Service Methods
        /// <summary>
        /// Records the failure twice: a one-line summary in the error log, and a full exception
        /// chain appended to this session's remote-debug history.
        /// </summary>
        internal void LogUnhandledError(Exception error)
        {
            // Use ErrorLevel to log; use simple string, we can't access all information in WCF thread
            if (_Logger.IsErrorEnabled)
            {
                var errorMsg = new StringBuilder();
                errorMsg.Append("Unhandled WCF exception (");
                // Channel details are added only when the error is reported inside an operation
                // with a channel; _CurrentData is appended through its string form.
                if (OperationContext.Current != null && OperationContext.Current.Channel != null)
                {
                    errorMsg.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "SessionID={0}; URL={1}; ", OperationContext.Current.Channel.SessionId, OperationContext.Current.Channel.LocalAddress);
                }
                errorMsg.Append(_CurrentData);
                errorMsg.Append(")");
                _Logger.Error(errorMsg.ToString(), error);
            }

            // build message for remote debugging
            var remoteMsg = new StringBuilder();
            remoteMsg.AppendLine("Unhandled WCF exception:");
            // Walks the InnerException chain outermost first, writing type, message and stack
            // trace per exception with a blank line between them.
            for (var e = error; e != null; e = e.InnerException)
            {
                remoteMsg.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", e.GetType().FullName, e.Message);
                remoteMsg.AppendLine();
                if (e.StackTrace != null)
                {
                    remoteMsg.AppendLine(e.StackTrace);
                }
                remoteMsg.AppendLine();
            }
            // Trim drops the trailing blank line left by the last loop pass.
            var entry = remoteMsg.ToString().Trim();
            AttachHistoryEntriesForRemoteDebugging(new[] {entry});
            // Setting the flag here makes a later clean Dispose keep the session marked as
            // faulted.
            _CurrentData.IsFaulted = true;
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Hook called by ClearAndSyncSessions on the instance that owns each targeted session;
        /// does nothing by default.
        /// </summary>
        protected virtual void SyncSession()
        {
        }

        /// <summary>
        /// Default command list is empty, so IRemoteDebug.Commands returns an empty sequence unless
        /// a subclass overrides this.
        /// </summary>
        protected virtual IEnumerable<string> Commands()
        {
            return new string[] {};
        }

        /// <summary>
        /// Default result is null for any command until a subclass overrides it.
        /// </summary>
        protected virtual string RunCommand(string command)
        {
            return null;
        }
        #endregion
    }
}
