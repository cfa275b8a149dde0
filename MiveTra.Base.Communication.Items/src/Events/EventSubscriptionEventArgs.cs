using System;
using System.Collections.Generic;

namespace MiveTra.Base.Communication.Items.Events {
    /// <summary>
    /// Event arguments carrying the events delivered by a subscription
    /// </summary>
    public class EventSubscriptionEventArgs : EventArgs {
        /// <summary>
        /// C'Tor
        /// </summary>
        /// <param name="events">The delivered events</param>
        public EventSubscriptionEventArgs(IEnumerable<IOcciEventData> events) {
            // The sequence is stored without copying, so a lazily evaluated source is enumerated
            // each time a handler reads Events.
            Events = events;
        }

        /// <summary>
        /// The delivered events
        /// </summary>
        public IEnumerable<IOcciEventData> Events { get; private set; }
    }
}
