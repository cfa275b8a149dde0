/*
 * Tracks, for one client proxy, the handlers attached to each event of its registered interface.
 * InitEventHandling creates one empty handler list per event key, with keys compared ordinally.
 * AddRemoveEvent changes only those lists, and CallEventHandler runs a copy of one list. Each list
 * serves as its own lock, so changes and copies are serialized per event while the handlers run
 * outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MiveTra.Base.Communication.Distributed.Proxy
{
    #region ClientProxyClass

    public abstract class ProxyBase
    {
        public Type RegisteredInterfaceType { get; internal set; }
        public Guid InstanceId { get; internal set; }
        public string InstanceName { get; set; }
    }

    public class ClientProxyClass : ProxyBase
    {
        private readonly Dictionary<string, List<Delegate>> _RegisteredEvents = new Dictionary<string, List<Delegate>>(StringComparer.Ordinal);

        public Guid CallbackInstanceId { get; internal set; }

        public Type CallbackInterfaceType { get; internal set; }

        internal void InitEventHandling()
        {
            var events = new List<EventInfo>();
            SipcServer.GetAllEvents(RegisteredInterfaceType, events);
            if (events.Count == 0)
                return;

            // Dictionary.Add throws if two events yield the same key or if this method runs twice.
            foreach (var e in events)
                _RegisteredEvents.Add(SipcServer.GetEventInfoKey(e), new List<Delegate>());
        }

        internal void CallEventHandler(string eventName, object[] arguments, Action<Exception> onError)
        {
            Delegate[] invList = null;
            if (_RegisteredEvents.ContainsKey(eventName))
            {
                var dlList = _RegisteredEvents[eventName];
                // Copying under the lock lets a handler attach or detach handlers without
                // disturbing the loop below.
                lock (dlList)
                    invList = dlList.ToArray();
            }
            if (invList == null || invList.Length == 0)
                return;

            foreach (var d in invList)
            {
                try
                {
                    d.DynamicInvoke(arguments);
                }
                catch (Exception ex)
                {
                    if (onError != null)
                        onError(ex);
                }
            }
        }

        internal bool AddRemoveEvent(string eventName, bool add, Delegate handler)
        {
            if (_RegisteredEvents.ContainsKey(eventName))
            {
                var dlList = _RegisteredEvents[eventName];
                lock (dlList)
                {
                    if (add)
                        _RegisteredEvents[eventName].Add(handler);
                    else
                        _RegisteredEvents[eventName].Remove(handler);
                }
                return true;
            }
            // Unknown event names store nothing and report false.
            return false;
        }
    }

    #endregion
}
