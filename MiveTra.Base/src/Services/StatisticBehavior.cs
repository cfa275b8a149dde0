using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using MiveTra.Base.Logging;
using MiveTra.Base.Services.Contracts;

namespace MiveTra.Base.Services
{
    /// <summary>
    /// Counts calls and message sizes per action for each channel of a service, and keeps each
    /// channel's most recent actions. It works only on service endpoints. Callers read the data
    /// back by endpoint address and channel hash.
    /// </summary>
    public class StatisticBehavior : IEndpointBehavior, IServiceBehavior
    {
        /// <summary>
        /// One instance per endpoint handles incoming requests and, for duplex contracts, outgoing
        /// callbacks, so both directions land in the same per-channel record.
        /// </summary>
        internal class StatisticInspector : IClientMessageInspector, IDispatchMessageInspector
        {
            /// <summary>
            /// At most 20 channels are tracked; registering a 21st drops one existing entry.
            /// </summary>
            private const int _MaxClients = 20;
            /// <summary>
            /// At most 100 recent actions are kept per channel; the oldest is dropped first.
            /// </summary>
            private const int _MaxActions = 100;
            private static readonly ILogger _Logger = LogManager.GetLogger(typeof(StatisticInspector));
            /// <summary>
            /// Keyed by channel.GetHashCode() and guarded by locking this dictionary itself.
            /// </summary>
            private readonly Dictionary<int, StatisticsInfoExtended> _Statistics = new Dictionary<int, StatisticsInfoExtended>();

            #region Implementation of IClientMessageInspector

            /// <summary>
            /// Enables inspection or modification of a message before a request message is sent to a service.
            /// </summary>
            /// <returns>
            /// The object that is returned as the <paramref name="correlationState "/>argument of the <see cref="M:System.ServiceModel.Dispatcher.IClientMessageInspector.AfterReceiveReply(System.ServiceModel.Channels.Message@,System.Object)"/> method. This is null if no correlation state is used.
            /// </returns>
            /// <param name="request">The message to be sent to the service.</param><param name="channel">The Windows Communication Foundation (WCF) client object channel.</param>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Scheint ein Bug vom VS zu sein")]
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }
                // Mono hands dispatch inspectors a null channel; the operation's channel is the key then.
                var keyChannel = (IContextChannel)channel ?? (OperationContext.Current != null ? OperationContext.Current.Channel : null);
                if (keyChannel == null)
                {
                    throw new ArgumentNullException("channel");
                }

                // Statistics are gathered only while debug logging is enabled; otherwise nothing
                // is recorded after the null checks.
                if (!_Logger.IsDebugEnabled)
                {
                    return null;
                }

                StatisticsInfoExtended statistic;
                lock (_Statistics)
                {
                    if (_Statistics.ContainsKey(keyChannel.GetHashCode()))
                    {
                        statistic = _Statistics[keyChannel.GetHashCode()];
                    }
                    else
                    {
                        statistic = new StatisticsInfoExtended();
                        _Statistics.Add(keyChannel.GetHashCode(), statistic);
                        // Keeps the count at _MaxClients by removing the first key the dictionary
                        // enumerates other than the one just added.
                        if (_Statistics.Count > _MaxClients)
                        {
                            _Statistics.Remove(_Statistics.Keys.First(key => key != keyChannel.GetHashCode()));
                        }
                    }
                }

                // A message without an action header still registers its channel but adds no
                // counts.
                if (request.Headers != null && !string.IsNullOrEmpty(request.Headers.Action))
                {
                    var action = request.Headers.Action;
                    action = action.Substring(action.LastIndexOf('/') + 1);

                    // These locks are taken one after another, never inside the _Statistics lock.
                    // Neither this path nor CreateStatistics takes two locks in reverse order.
                    lock (statistic.LastActions)
                    {
                        statistic.LastActions.Add(new LastActionInfo {Action = action, UtcTime = DateTime.UtcNow});
                        if (statistic.LastActions.Count > _MaxActions)
                        {
                            statistic.LastActions.RemoveAt(0);
                        }
                    }

                    // The length is the character count of the message's text form, taken outside
                    // any lock.
                    var messageLength = request.ToString().Length;

                    OperationStatisticsNative dataNative;
                    lock (statistic.Operations)
                    {
                        if (statistic.Operations.ContainsKey(action))
                        {
                            dataNative = statistic.Operations[action];
                        }
                        else
                        {
                            dataNative = new OperationStatisticsNative();
                            statistic.Operations.Add(action, dataNative);
                        }
                    }

                    // Each operation's counters have their own lock, so different actions on the
                    // same channel do not contend.
                    lock(dataNative)
                    {
                        dataNative.Calls++;
                        dataNative.Bytes += messageLength;
                    }
                }
                return null;
            }

            /// <summary>
            /// Enables inspection or modification of a message after a reply message is received but prior to passing it back to the client application.
            /// </summary>
            /// <param name="reply">The message to be transformed into types and handed back to the client application.</param><param name="correlationState">Correlation state data.</param>
            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
            }

            #endregion

            #region Implementation of IDispatchMessageInspector

            /// <summary>
            /// Enables inspection or modification of a message after a reply message is received but prior to passing it back to the client application.
            /// </summary>
            /// <returns>
            /// The object that is returned as the <paramref name="correlationState"/> argument of the <see cref="M:System.ServiceModel.Dispatcher.IClientMessageFormatter.Serialize(System.ServiceModel.Channels.Message@,System.Object[])"/> method.This is null if no correlation state is used.
            /// </returns>
            /// <param name="request">The message to be processed.</param><param name="channel">The incoming channel.</param><param name="instanceContext">The current service instance.</param>
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                // Incoming service requests are counted exactly like outgoing callback requests.
                // The null result means no correlation state is used.
                BeforeSendRequest(ref request, channel);
                return null;
            }

            /// <summary>
            /// Enables inspection or modification of a message before a reply message is sent to the client application.
            /// </summary>
            /// <param name="reply">The message to be sent to the client application.</param><param name="correlationState">Correlation state data.</param>
            public void BeforeSendReply(ref Message reply, object correlationState)
            {
            }

            #endregion

            /// <summary>
            /// Returns a snapshot copied under locks, so callers can read it while traffic
            /// continues. An unknown hash yields an empty StatisticsInfo with LastActions and
            /// Operations unset.
            /// </summary>
            internal StatisticsInfo CreateStatistics(int channelHash)
            {
                var statisticInfo = new StatisticsInfo();

                StatisticsInfoExtended statisticNative = null;
                lock (_Statistics)
                {
                    if (_Statistics.ContainsKey(channelHash))
                    {
                        statisticNative = _Statistics[channelHash];
                    }
                }

                if (statisticNative != null)
                {
                    lock(statisticNative.LastActions)
                    {
                        statisticInfo.LastActions = statisticNative.LastActions.ToArray();
                    }

                    lock(statisticNative.Operations)
                    {
                        var operations = new List<OperationStatisticsInfo>();
                        foreach (var item in statisticNative.Operations)
                        {
                            lock(item.Value)
                            {
                                operations.Add(new OperationStatisticsInfo
                                                {
                                                    Action = item.Key, 
                                                    Bytes = item.Value.Bytes,
                                                    Calls = item.Value.Calls
                                                });
                            }
                        }
                        statisticInfo.Operations = operations;
                    }
                }
                return statisticInfo;
            }

            /// <summary>
            /// An unknown hash is ignored.
            /// </summary>
            internal void ClearStatistic(int channelHash)
            {
                lock (_Statistics)
                {
                    if (_Statistics.ContainsKey(channelHash))
                    {
                        _Statistics.Remove(channelHash);
                    }
                }
            }
        }

        internal class StatisticsInfoExtended
        {
            internal StatisticsInfoExtended()
            {
                LastActions = new List<LastActionInfo>();
                // Action names match ignoring case, so "DoWork" and "dowork" share counters.
                Operations = new Dictionary<string, OperationStatisticsNative>(StringComparer.OrdinalIgnoreCase);
            }

            internal List<LastActionInfo> LastActions { get; private set; }
            internal Dictionary<string, OperationStatisticsNative> Operations { get; set; }
        }

        internal class OperationStatisticsNative
        {
            internal int Calls { get; set; }
            internal int Bytes { get; set; }
        }

        /// <summary>
        /// Holds one inspector per endpoint address, filled while the host applies behaviors.
        /// </summary>
        private readonly Dictionary<Uri, StatisticInspector> _StatisticInspectors = new Dictionary<Uri, StatisticInspector>();

        #region Implementation of IEndpointBehavior

        /// <summary>
        /// Implement to pass data at runtime to bindings to support custom behavior.
        /// </summary>
        /// <param name="endpoint">The endpoint to modify.</param><param name="bindingParameters">The objects that binding elements require to support the behavior.</param>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Implements a modification or extension of the client across an endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint that is to be customized.</param><param name="clientRuntime">The client runtime to be customized.</param><exception cref="T:System.InvalidOperationException">Always</exception>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Statistics rely on the dispatcher side, so attaching this behavior to a client
            // always throws.
            throw new InvalidOperationException("Only supported for a service");
        }

        /// <summary>
        /// Implements a modification or extension of the service across an endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint that exposes the contract.</param><param name="endpointDispatcher">The endpoint dispatcher to be modified or extended.</param>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }
            if (endpointDispatcher == null)
            {
                throw new ArgumentNullException("endpointDispatcher");
            }

            var inspector = new StatisticInspector();
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(inspector);
            // Only duplex contracts have a callback client runtime whose outgoing messages need
            // counting.
            if (endpoint.Contract.CallbackContractType != null)
            {
                endpointDispatcher.DispatchRuntime.CallbackClientRuntime.MessageInspectors.Add(inspector);
            }
            // Two endpoints with the same address make Add throw an ArgumentException.
            _StatisticInspectors.Add(endpointDispatcher.EndpointAddress.Uri, inspector);
        }

        /// <summary>
        /// Implement to confirm that the endpoint meets some intended criteria.
        /// </summary>
        /// <param name="endpoint">The endpoint to validate.</param>
        public void Validate(ServiceEndpoint endpoint)
        {
        }
        #endregion

        #region Implementation of IServiceBehavior

        /// <summary>
        /// Implement to confirm that the service meets some intended criteria.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param><param name="serviceHostBase">The service host.</param>
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        /// <summary>
        /// Used to inspect the binding parameters for the service object.
        /// </summary>
        /// <param name="serviceDescription">The service description for which this service behavior is defined.</param><param name="serviceHostBase">The service host of the service object.</param><param name="endpoints">A collection that contains all the endpoints that have been added.</param><param name="bindingParameters">The custom binding parameters in the binding parameter collection.</param>
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Implements a modification or extension of the service across an endpoint.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param><param name="serviceHostBase">The service host that is currently being constructed.</param>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (serviceDescription == null)
            {
                throw new ArgumentNullException("serviceDescription");
            }
            foreach (var endpoint in serviceDescription.Endpoints)
            {
                // Registers this same instance on every endpoint so that the endpoint overload
                // applies to each one.
                endpoint.Behaviors.Add(this);
            }
        }
        #endregion

        /// <summary>
        /// Returns null when no endpoint has this address.
        /// </summary>
        internal StatisticsInfo FindStatisticsForUrl(Uri uri, int channelHash)
        {
            if (_StatisticInspectors.ContainsKey(uri))
            {
                var inspector = _StatisticInspectors[uri];
                return inspector.CreateStatistics(channelHash);
            }
            return null;
        }

        internal void ClearStatistic(Uri uri, int channelHash)
        {
            if (_StatisticInspectors.ContainsKey(uri))
            {
                var inspector = _StatisticInspectors[uri];
                inspector.ClearStatistic(channelHash);
            }
        }
    }
}
