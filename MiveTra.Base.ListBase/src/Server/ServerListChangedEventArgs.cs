/*
 * Event arguments carrying a changed entry's EntryData, either typed to IListServerEntryBase or,
 * in the generic form, to a specific entry type.
 */
using System;

namespace MiveTra.Base.ListBase.Server
{
    public class ServerListChangedEventArgs : EventArgs
    {
        public ServerListChangedEventArgs(EntryData<IListServerEntryBase> entryData)
        {
            Data = entryData;
        }

        public EntryData<IListServerEntryBase> Data { get; private set; }
    }

    public class ServerListChangedEventArgs<T> : EventArgs
        where T : IListServerEntryBase
    {
        public ServerListChangedEventArgs(EntryData<T> entryData)
        {
            Data = entryData;
        }

        public EntryData<T> Data { get; private set; }
    }
}
