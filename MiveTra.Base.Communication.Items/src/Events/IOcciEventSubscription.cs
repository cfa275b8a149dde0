using System;
using System.Collections.Generic;

namespace MiveTra.Base.Communication.Items.Events
{
    /// <summary>
    /// Representation of a OCCI event subscription.
    /// </summary>
    public interface IOcciEventSubscription : IDisposable
    {
        /// <summary>
        /// Gather information about the configuration provided by the 
        /// underlying OCCI interface and initialize this instance.
        /// </summary>
        /// <returns>SubscriptionResults with state information.</returns>
        SubscriptionResults Init();

        /// <summary>
        /// Acknowledge the event specified by the passed event data.
        /// </summary>
        /// <param name="eventData">The specific event (instance).</param>
        /// <param name="comment">Optional acknowledge comment.</param>
        void AcknowledgeEvent(IOcciEventData eventData, string comment = null);

        /// <summary>
        /// Get all (failed available) event data like old acknowledged events... 
        /// according to the subscription.
        /// </summary>
        /// <returns>List of event data marked as history.</returns>
        /// <remarks>Not implemented with OCCI yet.</remarks>
        IEnumerable<IOcciEventData> ReadHistory();

        /// <summary>
        /// Event which is fired as soon as an event has occurred.
        /// </summary>
        event EventHandler<EventSubscriptionEventArgs> EventsOccurred;
        
        /// <summary>
        /// Event which if fired as soon as a connection was lost and is reconnected again.
        /// Can be used to synchornize the status of the underlying model when based on events.
        /// </summary>
        event EventHandler<EventArgs> SessionReconnected;

        /// <summary>
        /// Tag of the event subscription instance.
        /// </summary>
        object Tag { get; set; }
    }
}
