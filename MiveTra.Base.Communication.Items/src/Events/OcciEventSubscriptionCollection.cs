/*
 * Groups several event subscriptions behind the single subscription interface and forwards each
 * call to every member. The members come either from configuration or from a ready-made sequence.
 * From configuration, the logical name picks an event group, and each subscription entry in it is
 * matched to a provider configuration by id. Init and ReadHistory concatenate the members' results
 * in list order. AcknowledgeEvent passes an event only to the member that produced it. Event
 * handlers are attached to and detached from each member. Dispose disposes the members and empties
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MiveTra.Base.Communication.Items.Config;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items.Events {
    public class OcciEventSubscriptionCollection : IOcciEventSubscription, IDisposable, IEnumerable<IOcciEventSubscription> {
        /// <summary>
        /// An unknown logical name only logs a warning and leaves the collection empty, with no
        /// exception. Group and provider lookups use a case-sensitive ordinal comparison and take
        /// the first match, so later duplicates are ignored. Deactivated entries and entries whose
        /// Interface matches no OcciProviderConfig Id are skipped with a warning.
        /// </summary>
        public OcciEventSubscriptionCollection(ItemManagerConfig itemManagerConfig, string logicalName) {
            if (itemManagerConfig == null) {
                throw new ArgumentNullException("itemManagerConfig");
            }

            if (logicalName == null) {
                throw new ArgumentNullException("logicalName");
            }

            var item
                = (from i in itemManagerConfig.OcciEventGroups
                    where string.CompareOrdinal(i.Name, logicalName) == 0
                    select i).FirstOrDefault();
            if (item == null) {
                _Logger.WarnFormat("Couldn't found logical name {0} in the event configuration", logicalName);
                return;
            }

            foreach (OcciEventSubscriptionConfig eventSubscriptionConfig in item.OcciEventSubscriptions) {
                if (eventSubscriptionConfig.Deactivated) {
                    _Logger.WarnFormat("EventGroup {0} has a deactivated provider {1}", item.Name,
                                       eventSubscriptionConfig.Interface);
                    continue;
                }

                var matchingProvider = (from i in itemManagerConfig.Providers.OfType<OcciProviderConfig>()
                    where string.CompareOrdinal(eventSubscriptionConfig.Interface, i.Id) == 0
                    select i).FirstOrDefault();
                if (matchingProvider == null) {
                    _Logger.WarnFormat("Couldn't found occi provider config with the id: {0}",
                                       eventSubscriptionConfig.Interface);
                    continue;
                }
                _Subscriptions.Add(new OcciEventSubscription(matchingProvider, eventSubscriptionConfig.EventNames,
                                                             eventSubscriptionConfig.WithHistory));
            }
        }
        public OcciEventSubscriptionCollection(IEnumerable<IOcciEventSubscription> subscriptions) {
            if (subscriptions == null) {
                throw new ArgumentNullException("subscriptions");
            }
            // AddRange enumerates the sequence once here, so later changes to the caller's
            // sequence do not reach this collection.
            _Subscriptions.AddRange(subscriptions);
        }

        /// <summary>
        /// With no members this returns an empty SubscriptionResults rather than failing.
        /// </summary>
        public SubscriptionResults Init() {
            var list = new List<SubscriptionResult>();
            foreach (var osub in _Subscriptions) {
                list.AddRange(osub.Init().Results);
            }
            return new SubscriptionResults(list);
        }

        public void AcknowledgeEvent(IOcciEventData eventData, string comment = null) {
            if (eventData == null) {
                throw new ArgumentNullException("eventData");
            }

            // Matching is by reference, so only the exact member instance stored in
            // eventData.Subscription is found. An event from any other subscription is silently
            // ignored.
            var item = (from i in _Subscriptions
                        where ReferenceEquals(i, eventData.Subscription)
                        select i).FirstOrDefault();
            if (item != null) {
                item.AcknowledgeEvent(eventData, comment);
            }
        }

        public IEnumerable<IOcciEventData> ReadHistory() {
            var list = new List<IOcciEventData>();
            foreach (IOcciEventSubscription osub in _Subscriptions) {
                list.AddRange(osub.ReadHistory());
            }
            return list;
        }

        /// <summary>
        /// There is no backing delegate; each handler lives on the members. Once Dispose has
        /// cleared the list, add and remove do nothing.
        /// </summary>
        public event EventHandler<EventSubscriptionEventArgs> EventsOccurred {
            add {
                foreach (IOcciEventSubscription osub in _Subscriptions) {
                    osub.EventsOccurred += value;
                }
            }
            remove {
                foreach (IOcciEventSubscription osub in _Subscriptions) {
                    osub.EventsOccurred -= value;
                }
            }
        }

        public event EventHandler<EventArgs> SessionReconnected {
            add {
                foreach (IOcciEventSubscription osub in _Subscriptions) {
                    osub.SessionReconnected += value;
                }
            }
            remove {
                foreach (IOcciEventSubscription osub in _Subscriptions) {
                    osub.SessionReconnected -= value;
                }
            }
        }

        public object Tag { get; set; }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does work. Clearing the list after disposing the members means a
        /// second Dispose call finds no members to dispose again.
        /// </summary>
        private void Dispose(bool disposing) {
            if (disposing) {
                foreach (IOcciEventSubscription osub in _Subscriptions) {
                    osub.Dispose();
                }
                _Subscriptions.Clear();
            }
        }

        public IEnumerator<IOcciEventSubscription> GetEnumerator() {
            return _Subscriptions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Filled only by the constructors and emptied only by Dispose, so every member present
        /// when a handler is attached receives that handler.
        /// </summary>
        private readonly List<IOcciEventSubscription> _Subscriptions = new List<IOcciEventSubscription>();

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(OcciEventSubscriptionCollection));
    }
}
