using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Services
{
    /// <summary>
    /// Defines a WCF behavior used to inspect messages.
    /// </summary>
    public class MessageInspectingBehavior : IEndpointBehavior, IServiceBehavior
    {
        /// <summary>
        /// Writes every message it sees to the debug log. It uses one logger per contract type, so
        /// output can be filtered by contract. Messages are only turned into text, never changed.
        /// </summary>
        internal class MessageInspector : IClientMessageInspector, IDispatchMessageInspector
        {
            readonly ILogger _Logger;

            /// <summary>
            /// type is the service or callback contract type, and it names the logger.
            /// </summary>
            internal MessageInspector(Type type)
            {
                _Logger = LogManager.GetLogger(type);
            }

            #region Implementation of IClientMessageInspector

            /// <summary>
            /// Enables inspection or modification of a message before a request message is sent to a service.
            /// </summary>
            /// <returns>
            /// The object that is returned as the <paramref name="correlationState "/>argument of the <see cref="M:System.ServiceModel.Dispatcher.IClientMessageInspector.AfterReceiveReply(System.ServiceModel.Channels.Message@,System.Object)"/> method. This is null if no correlation state is used.
            /// </returns>
            /// <param name="request">The message to be sent to the service.</param><param name="channel">The Windows Communication Foundation (WCF) client object channel.</param>
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                // On a client this is an outgoing request; on a service it is an outgoing
                // callback. The message is formatted only when debug is enabled, so it is never
                // turned into text otherwise.
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("MessageInterceptor::BeforeSendRequest(): Sending the following reply{0}{1}", Environment.NewLine, request);
                }
                // No correlation state is needed, so AfterReceiveReply always gets null.
                return null;
            }

            /// <summary>
            /// Enables inspection or modification of a message after a reply message is received but prior to passing it back to the client application.
            /// </summary>
            /// <param name="reply">The message to be transformed into types and handed back to the client application.</param><param name="correlationState">Correlation state data.</param>
            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
                // This is the reply to a request sent through the client runtime, or to a callback
                // sent by the service.
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("MessageInterceptor::AfterReceiveReply(): Sending the following reply{0}{1}", Environment.NewLine, reply);
                }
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
                // This is an incoming request on a service, or an incoming callback on a client.
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("MessageInterceptor::AfterReceiveRequest(): Sending the following reply{0}{1}", Environment.NewLine, request);
                }
                return null;
            }

            /// <summary>
            /// Enables inspection or modification of a message before a reply message is sent to the client application.
            /// </summary>
            /// <param name="reply">The message to be sent to the client application.</param><param name="correlationState">Correlation state data.</param>
            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                // This is the reply leaving the dispatcher for an earlier incoming request or
                // callback.
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("MessageInterceptor::BeforeSendReply(): Sending the following reply{0}{1}", Environment.NewLine, reply);
                }
            }
            #endregion
        }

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
        /// <param name="endpoint">The endpoint that is to be customized.</param><param name="clientRuntime">The client runtime to be customized.</param>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }
            if (clientRuntime == null)
            {
                throw new ArgumentNullException("clientRuntime");
            }

            // Unlike StatisticBehavior, this behavior also works on a client.
            clientRuntime.MessageInspectors.Add(new MessageInspector(endpoint.Contract.ContractType));

            if (endpoint.Contract.CallbackContractType != null)
            {
                // Duplex only: callbacks arriving at the client are logged under the callback
                // contract's logger.
                clientRuntime.CallbackDispatchRuntime.MessageInspectors.Add(new MessageInspector(endpoint.Contract.CallbackContractType));
            }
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

            // Requests and replies on the service are logged under the service contract's logger.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MessageInspector(endpoint.Contract.ContractType));
            if (endpoint.Contract.CallbackContractType != null)
            {
                // Callbacks the service sends are logged under the callback contract's logger.
                endpointDispatcher.DispatchRuntime.CallbackClientRuntime.MessageInspectors.Add(new MessageInspector(endpoint.Contract.CallbackContractType));
            }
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
                // Adds this behavior to every endpoint of the service so that the endpoint
                // overload installs inspectors for each one.
                endpoint.Behaviors.Add(this);
            }
        }
        #endregion
    }
}
