/*
 * Handles one WCF session of the inter-process transport: each session gets its own instance,
 * which checks the host and callback channel at construction, registers with the owning
 * WcfTransportServer taken from the host's Tag, and unregisters on Dispose. Requests from the
 * client arrive through CallServer and are handed to the owner along with this instance, while
 * calls toward the client go through CallClient or CallClientOrdered. Per-session call statistics
 * sit in a static table keyed by WCF session id, shared by all instances and guarded by locking
 * that table; RegisterCallForDebug fills them only while debug logging is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MiveTra.Base.Communication.Distributed.Transport.Wcf.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Base.Communication.Distributed.Castle.Core.Internal;
using MiveTra.Base.Communication.Distributed.Proxy;
using MiveTra.Base.Services.Contracts;

namespace MiveTra.Base.Communication.Distributed.Transport.Wcf
{
    /// <summary>
    /// PerSession with ConcurrencyMode.Multiple gives one instance per session whose operations may
    /// run on several threads at once, which is why the statistics objects are locked.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class WcfServerService : ServiceBase, ISimpleInterProcessCommunicationWcf
    {
        private WcfTransportServer _Owner;
        private readonly StatisticsInfoExtended _CurrentSessionStatistics = new StatisticsInfoExtended();
        /// <summary>
        /// Shared by every session and keyed by session id with ordinal comparison; every access
        /// locks this dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, StatisticsInfoExtended> _AllStatistics = new Dictionary<string, StatisticsInfoExtended>(StringComparer.Ordinal);

        /// <summary>
        /// Captured when the instance is created, so Dispose removes the same key that the
        /// constructor added from context.SessionId.
        /// </summary>
        private readonly string _WcfSessionId = OperationContext.Current.SessionId;

        /// <summary>
        /// Mutable per-session counters; both readers and writers lock the instance itself.
        /// </summary>
        internal class StatisticsInfoExtended
        {
            internal StatisticsInfoExtended()
            {
                this.LastActions = new List<LastActionInfo>();
                this.Operations = new Dictionary<string, OperationStatisticsInfo>(StringComparer.OrdinalIgnoreCase);
            }

            internal List<LastActionInfo> LastActions { get; private set; }
            internal Dictionary<string, OperationStatisticsInfo> Operations { get; private set; }
        }

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(WcfServerService));

        public WcfServerService()
        {
            _Logger.Debug("WcfServerService");
            // Field initializers run before this body, so _Context already holds a new
            // CallOrderedContext here even though it is declared further down.
            this.AttachCallbackContextForRemoteDebugging(this._Context);
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                throw new InvalidOperationException("Operation context could not be retrieved! This function must only be called from within a existing WCF connection!");
            }

            lock (_AllStatistics)
            {
                // Dictionary.Add throws ArgumentException if this session id is already present.
                _AllStatistics.Add(context.SessionId, this._CurrentSessionStatistics);
            }
            ServiceHostWithTag<WcfTransportServer> host = context.Host as ServiceHostWithTag<WcfTransportServer>;

            if (host is null)
            {
                throw new InvalidOperationException("Invalid Service-Host!");
            }

            this._Owner = host.Tag;
            if (this._Owner is null)
            {
                throw new InvalidOperationException("Invalid Service-Host (2)!");
            }

            // Sessions on the IRemoteDebug contract skip the callback channel, so _Callback stays
            // null for them.
            if (!context.EndpointDispatcher.ContractName.Equals(typeof(MiveTra.Base.Services.Contracts.IRemoteDebug).Name))
            {
                ISimpleInterProcessCommunicationWcfCallback callback = context.GetCallbackChannel<ISimpleInterProcessCommunicationWcfCallback>();

                if (callback is null)
                {
                    throw new InvalidOperationException("Invalid WCF channel! You must use a Callback-Session!");
                }

                this._Callback = callback;
            }

            // Registration with the owner comes last, after every check above has passed.
            this._Owner.ClientCreated(this);
        }

        private CallOrderedContext _Context = new CallOrderedContext();
        private ISimpleInterProcessCommunicationWcfCallback _Callback;

        internal byte[] CallClient(byte[] data)
        {
            return this._Callback.CallClient(data);
        }

        internal void CallClientOrdered(byte[] data)
        {
            // The channel is passed as a lambda, so _Callback is read when the helper invokes it;
            // the reply bytes are discarded and the completion action does nothing.
            CallbackHelper.CallClientOrdered<ISimpleInterProcessCommunicationWcfCallback>(this._Context, () => this._Callback, channel => { channel.CallClient(data); }, () => { }, _Logger);
        }

        byte[] ISimpleInterProcessCommunicationWcf.CallServer(byte[] data)
        {
            // Forwards the raw request bytes and passes this instance as the calling session.
            return this._Owner.CallFromWcfClient(data, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null checks, together with Remove ignoring missing keys, let a repeated
                // Dispose run through this block without errors.
                lock (_AllStatistics)
                {
                    _AllStatistics.Remove(this._WcfSessionId);
                }
                if (this._Owner != null)
                {
                    this._Owner.ClientDestroyed(this);
                }
                if (this._Context != null)
                {
                    this._Context.Dispose();
                }
                this._Context = null;
                this._Callback = null;
                this._Owner = null;
            }

            base.Dispose(disposing);
        }

        public override IEnumerable<StatisticsInfo> Statistics(IEnumerable<string> sessionIds)
        {
            if (sessionIds == null)
            {
                throw new ArgumentNullException("sessionIds");
            }

            // Builds a snapshot per requested session; LastActions is copied with ToArray while
            // the session lock is held.
            List<StatisticsInfo> lstResult = new List<StatisticsInfo>();

            foreach (string strSessionId in sessionIds)
            {
                lock (_AllStatistics)
                {
                    // Unknown or already cleared session ids are skipped, so the result can be
                    // shorter than the input.
                    if (_AllStatistics.ContainsKey(strSessionId))
                    {
                        // Takes the global table lock first and the session lock second;
                        // RegisterCallForDebug takes only the session lock, so the two never wait
                        // on each other in reverse order.
                        lock (_AllStatistics[strSessionId])
                        {
                            lstResult.Add(new StatisticsInfo()
                            {
                                LastActions = _AllStatistics[strSessionId].LastActions.ToArray(),
                                Operations = _AllStatistics[strSessionId].Operations.Values
                            });
                        }
                    }
                }
            }

            return lstResult;
        }

        public override void ClearStatistics(IEnumerable<string> sessionIds)
        {
            if (sessionIds == null)
            {
                throw new ArgumentNullException("sessionIds");
            }

            lock (_AllStatistics)
            {
                foreach (string strSessionId in sessionIds)
                {
                    // Ids that are not present are ignored; a cleared session keeps recording into
                    // its own object, but Statistics can no longer reach it.
                    _AllStatistics.Remove(strSessionId);
                }
            }
        }

        internal void RegisterClientForDebug(IClientInfo clientInfo)
        {
            // Copies the client's identity into the debugging info; the client id string becomes
            // the instance name.
            base.RemoteDebuggingInfo.HostName = clientInfo.ClientHostName;
            base.RemoteDebuggingInfo.InstanceName = clientInfo.ClientId.ToString();
            base.RemoteDebuggingInfo.ProcessName = clientInfo.ClientProcessName;
        }

        internal void RegisterCallForDebug(string action, int sizeOfBytes, Exception serverException)
        {
            if (serverException != null)
            {
                // Exceptions go into the debugging history whatever the log level.
                base.AttachHistoryEntriesForRemoteDebugging(new string[] { "Unhandled SIPC exception: " + serverException.Message });
            }
            if (_Logger.IsDebugEnabled)
            {
                lock (this._CurrentSessionStatistics)
                {
                    // Trims the oldest entry only when more than 100 are held, so the list settles
                    // at 101: at 101 entries, one is removed and one is added.
                    if (this._CurrentSessionStatistics.LastActions.Count > 100)
                    {
                        this._CurrentSessionStatistics.LastActions.RemoveAt(0);
                    }
                    this._CurrentSessionStatistics.LastActions.Add(new LastActionInfo() { Action = action, UtcTime = DateTime.UtcNow });

                    OperationStatisticsInfo oInfo;
                    // Operations uses case-insensitive keys, so "Call" and "call" share one entry,
                    // and Action takes the casing of the latest call.
                    if (this._CurrentSessionStatistics.Operations.ContainsKey(action))
                    {
                        oInfo = this._CurrentSessionStatistics.Operations[action];
                    }
                    else
                    {
                        oInfo = new OperationStatisticsInfo();
                        this._CurrentSessionStatistics.Operations.Add(action, oInfo);
                    }
                    oInfo.Action = action;
                    // Each call adds its size and one call, so two calls of 40 and 60 bytes raise
                    // Bytes by 100 and Calls by 2.
                    oInfo.Bytes += sizeOfBytes;
                    oInfo.Calls += 1;
                }
            }
        }
    }
}
