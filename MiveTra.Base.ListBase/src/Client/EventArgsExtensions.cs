using System;

namespace MiveTra.Base.ListBase.Client
{
    /// <summary>example for generic event args in list base lib</summary>
    public class CustomActionCallbackEventArgs : EventArgs
    {
        /// <summary>assign data in constructor</summary>
        public CustomActionCallbackEventArgs(IListClient list, CustomActionData data)
        {
            // Both values are set only here; the private setters keep them fixed after
            // construction.
            List = list;
            Data = data;
        }

        /// <summary>data value</summary>
        public CustomActionData Data { get; private set; }

        /// <summary>server list</summary>
        public IListClient List { get; private set; }
    }

    /// <summary>event args for inform about list changes</summary>
    public class ListChangedEventArgs : EventArgs
    {
        /// <summary>assign information for changes data in constructor</summary>
        public ListChangedEventArgs(IListClient list, EntryData data)
        {
            // Unlike the custom action args, these properties have public setters, so handlers can
            // replace the list or data.
            List = list;
            Data = data;
        }

        /// <summary>information for changes data</summary>
        public EntryData Data { get; set; }

        /// <summary>Get list</summary>
        public IListClient List { get; set; }
    }

    /// <summary>event args for inform for IsConnectedChanged event</summary>
    public class ListConnectedEventArgs : EventArgs
    {
        /// <summary>assign information for is connected flag in constructor</summary>
        public ListConnectedEventArgs(IListClient list, bool isConnected)
        {
            // The flag holds the state at the time the event was raised, not a live view of the
            // client's connection.
            List = list;
            IsConnected = isConnected;
        }

        /// <summary>information for connected channel</summary>
        public bool IsConnected { get; set; }

        /// <summary>Get list</summary>
        public IListClient List { get; set; }
    }
}
