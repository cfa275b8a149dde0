using System;
using System.ServiceModel;
using System.Threading.Tasks;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Services
{
    /// <summary>
    /// Delivers callbacks to clients so that a dead or failing channel runs the caller's failure
    /// action instead of throwing into the service.
    /// </summary>
    public static class CallbackHelper
    {
        /// <summary>
        /// Erwartet Channel Fabrik, 
        /// die Aktion, die ausgeführt werden soll, wenn der Server alles zugestellt hat und die Aktion, falls es schief ging!
        /// Es wird sichergestellt, dass solange immer nur eine Aktion gleichzeitig ausgeführt wird, bis der Client eine Antwort geliefert hat oder ein Threshold erreicht wurde!
        /// </summary>
        /// <typeparam name="T">Typ für den Channel</typeparam>
        /// <param name="context">Kontext um festzustellen, ob im Queue ausgeführt werden soll or not</param>
        /// <param name="callbackChannel">Fabrik für die Channel</param>
        /// <param name="clientAction">Aktion, die für den Channel ausgeführt werden soll</param>
        /// <param name="failedAction">Aktion, die ausgeführt werden soll, wenn es schief geht (z.b. vitales Objekt für eine Callback - Message nicht mehr da; Callback an einen Prozess, welcher den Pfad nicht kennt)</param>
        /// <param name="logger">Logger Informationn kommen über diese Schnittstelle</param>
        public static void CallClientOrdered<T>(CallOrderedContext context, Func<T> callbackChannel, Action<T> clientAction, Action failedAction, ILogger logger = null) where T : class
        {
            // Every argument except logger is required.
            if(context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (callbackChannel == null)
            {
                throw new ArgumentNullException("callbackChannel");
            }
            if (clientAction == null)
            {
                throw new ArgumentNullException("clientAction");
            }
            if (failedAction == null)
            {
                throw new ArgumentNullException("failedAction");
            }
            // Both delegates wrap the caller's actions. The first performs the call; the second
            // receives the channel and any exception raised.
            CallAsyncHelper.CallClientOrdered(
                context,
                callbackChannel,
                innerChannel => InnerCall(innerChannel, failedAction, clientAction),
                (channel, exception) => InternalCheck(channel, failedAction, exception, logger));
        }

        /// <summary>
        /// A channel that is not an IContextChannel is skipped without running either action. A
        /// channel not in the Opened state counts as failed and is never called.
        /// </summary>
        private static void InnerCall<T>(T innerChannel, Action failedAction, Action<T> clientAction)
        {
            var contextChannel = innerChannel as IContextChannel;
            if (contextChannel == null)
            {
                return;
            }
            if (contextChannel.State != CommunicationState.Opened)
            {
                failedAction();
                return;
            }
            clientAction(innerChannel);
        }

        /// <summary>
        /// Does nothing when there is no exception. Exception types not listed below are dropped
        /// without running failedAction.
        /// </summary>
        private static void InternalCheck<T>(T innerChannel, Action failedAction, Exception ex, ILogger logger) where T : class
        {
            var contextChannel = innerChannel as IContextChannel;
            if (contextChannel == null || ex == null)
            {
                return;
            }
            if (ex is TimeoutException)
            {
                if (logger != null)
                {
                    logger.Warn(typeof(T).Name + "; Session: " + contextChannel.SessionId, ex);
                }
                failedAction();
                // Abort runs on a pool thread so the failure handling does not wait for the
                // channel to shut down.
                Task.Factory.StartNew(contextChannel.Abort);
                return;
            }
            // CommunicationObjectAbortedException derives from CommunicationException, so this
            // check must stay above the general one to keep its own branch.
            if (ex is CommunicationObjectAbortedException)
            {
                if (logger != null)
                {
                    logger.Warn(typeof(T).Name + "; Session: " + contextChannel.SessionId, ex);
                }
                failedAction();
                Task.Factory.StartNew(contextChannel.Abort);
                return;
            }
            // The channel is already disposed, so it is not aborted.
            if (ex is ObjectDisposedException)
            {
                if (logger != null)
                {
                    logger.Warn(typeof(T).Name + "; Session: " + contextChannel.SessionId, ex);
                }
                failedAction();
                return;
            }
            if (ex is CommunicationException)
            {
                if (logger != null)
                {
                    logger.Warn(typeof (T).Name + "; Session: " + contextChannel.SessionId, ex);
                }
                failedAction();
                Task.Factory.StartNew(contextChannel.Abort);
            }
        }

        /// <summary>
        /// Erwartet Channel Fabrik, 
        /// die Aktion, die ausgeführt werden soll, wenn der Server alles zugestellt hat und die Aktion, falls es schief ging!
        /// </summary>
        /// <typeparam name="T">Typ für den Channel</typeparam>
        /// <param name="callbackChannel">Fabrik für die Channel</param>
        /// <param name="clientAction">Aktion, die für den Channel ausgeführt werden soll</param>
        /// <param name="failedAction">Aktion, die ausgeführt werden soll, wenn es schief geht (z.b. vitales Objekt für eine Callback - Message nicht mehr da; Callback an einen Prozess, welcher den Pfad nicht kennt)</param>
        /// <param name="logger">Logger Informationn kommen über diese Schnittstelle</param>
        public static void CallClientAsync<T>(Func<T> callbackChannel, Action<T> clientAction, Action failedAction, ILogger logger = null) where T: class
        {
            if (callbackChannel == null)
            {
                throw new ArgumentNullException("callbackChannel");
            }
            if (clientAction == null)
            {
                throw new ArgumentNullException("clientAction");
            }
            if (failedAction == null)
            {
                throw new ArgumentNullException("failedAction");
            }

            // Same failure handling as CallClientOrdered, but without an ordering context.
            CallAsyncHelper.CallClientAsync(
                callbackChannel,
                innerChannel => InnerCall(innerChannel, failedAction, clientAction),
                (channel, exception) => InternalCheck(channel, failedAction, exception, logger));
        }
    }
}
