using System;
using System.Collections.ObjectModel;

namespace MiveTra.Base.Communication.Items.Events
{
    /// <summary>
    /// Representation of a single OCCI event.
    /// </summary>
    public interface IOcciEventData
    {
        /// <summary>
        /// Identifier of event instance.
        /// </summary>
        uint EventId { get; }

        /// <summary>
        /// Identifier of event type. Used to find all instances to acknowledge.
        /// </summary>
        uint EventTypeId { get; }

        /// <summary>
        /// Name of event type. Name similar to data point names is more readable.
        /// </summary>
        string EventTypeName { get; }

        /// <summary>
        /// Event production time.
        /// </summary>
        DateTimeOffset UtcTime { get; }

        /// <summary>
        /// Event origin.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Event message.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Event severity.
        /// </summary>
        ushort Severity { get; }

        /// <summary>
        /// OCCI event state.
        /// </summary>
        EventState State { get; }

        /// <summary>
        /// Event acknowledge required.
        /// </summary>
        bool AcknowledgeRequired { get; }

        /// <summary>
        /// OCCI event category.
        /// </summary>
        EventCategory Category { get; }

        /// <summary>
        /// Event values.
        /// </summary>
        Collection<object> Values { get; }

        /// <summary>
        /// OCCI event subscription.
        /// </summary>
        IOcciEventSubscription Subscription { get; }
    }
}
