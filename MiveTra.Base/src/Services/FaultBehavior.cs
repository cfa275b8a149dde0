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
    /// Defines a WCF behavior that logs the unhandled exceptions of a service.
    /// </summary>
    public class FaultBehavior : IEndpointBehavior, IServiceBehavior
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(FaultBehavior));

        /// <summary>
        /// Logs an exception that leaves a service operation, through the <see cref="ServiceBase"/>
        /// of the call if there is one.
        /// </summary>
        internal class FaultErrorHandler : System.ServiceModel.Dispatcher.IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                // Faults that a service throws on purpose are no errors.
                if (error == null || error is FaultException)
                {
                    return;
                }

                var context = OperationContext.Current;
                var service = (context != null && context.InstanceContext != null) ? context.InstanceContext.GetServiceInstance() as ServiceBase : null;
                if (service != null)
                {
                    service.LogUnhandledError(error);
                }
                else
                {
                    _Logger.Error("Unhandled WCF exception", error);
                }
            }
        }

        private static void AddErrorHandler(ChannelDispatcher channelDispatcher)
        {
            foreach (var handler in channelDispatcher.ErrorHandlers)
            {
                if (handler is FaultErrorHandler)
                {
                    return;
                }
            }
            channelDispatcher.ErrorHandlers.Add(new FaultErrorHandler());
        }

        #region Implementation of IEndpointBehavior

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            if (endpointDispatcher == null)
            {
                throw new ArgumentNullException("endpointDispatcher");
            }
            AddErrorHandler(endpointDispatcher.ChannelDispatcher);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion

        #region Implementation of IServiceBehavior

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (serviceHostBase == null)
            {
                throw new ArgumentNullException("serviceHostBase");
            }
            foreach (var channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                if (channelDispatcher != null)
                {
                    AddErrorHandler(channelDispatcher);
                }
            }
        }

        #endregion
    }
}
