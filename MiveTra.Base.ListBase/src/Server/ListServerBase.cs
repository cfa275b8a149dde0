using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.ListBase.Server
{
    /// <summary>
    /// Base class for all server implementations
    /// </summary>
    /// <remarks>
    /// <para>HOW TO USE</para>
    /// <para>To create a new list class you have to create a new class.
    /// The name of this class is used as name of the list wich is need for it's instanciation on the client.</para>
    /// <para>The new class must inherit from this class and must implement the following functions:
    /// <list type="bulletinned">
    /// <item>
    ///    <term>CreateEntry</term>
    ///    <description>Used by MapClientToServerObjects. You should create the correct class type instead of
    /// using TEntry as return value, because maped classes get exported depending on their structure.</description>
    /// </item>
    /// </list>
    /// </para>
    /// <para>
    /// To modify or actions be called by the client you need to add public methods to the server
    /// that have a single parameter of type ListActionData or ListActionData[] and have a return value of
    /// ListActionData or void.</para>
    /// <para>
    /// To check sort/filter configurations you have to overwrite CheckConfiguration(ListConfig).
    /// </para>
    /// <para>
    /// If you need more control over the connection of server and clients you need to use the ListServerManager
    /// for managing one or more LisServers.
    /// </para>
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "This class should be named as it is ;)")]
    public abstract class ListServerBase<TEntry> :
        ListServerBase2<TEntry, TEntry>
        where TEntry : ListEntryBase, new()
    {
        #region Construction
        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="name">Name of the list</param>
        protected ListServerBase(string name)
            : base(name)
        {
        }
        #endregion

        /// <summary>
        /// Must be overwritten to create instances of the correct entry type
        /// </summary>
        /// <returns>New instance of the TEntry type</returns>
        protected virtual TEntry CreateEntry()
        {
            // Requires the public parameterless constructor guaranteed by the new() constraint;
            // derived lists override this to return their concrete type.
            return new TEntry();
        }

        #region Mapping entries
        /// <summary>
        /// Implemented to map some objects before sending them to clients by a call of UpdateEntries
        /// </summary>
        /// <param name="changeType">Type of the change: Entries are: CreateEntry() for a new instance
        /// of TData (so it will be empty) or the value supplied by UpdateEntries branch of UpdateArguments</param>
        /// <param name="entries">Pointer to entries that should be informed to clients</param>
        /// <param name="entriesOld">Pointer to old entries (only for <see cref="EntryDataChangeType.Remove"/> and
        /// <see cref="EntryDataChangeType.Replace"/>; must return null in every other branch)</param>
        /// <param name="mappedEntriesOld">Pointer to old mapped entries (only necessary, if mapped entries are
        /// needed on the call of <see cref="DataChanged(EntryDataChangeType,System.Collections.Generic.IEnumerable{TData},System.Collections.Generic.IEnumerable{TData},System.Collections.Generic.IEnumerable{TData})"/></param>
        /// <returns>Mapped entries</returns>
        protected override IEnumerable<TEntry> MapClientToServerObjects(EntryDataChangeType changeType,
            IEnumerable<TEntry> entries, IEnumerable<TEntry> entriesOld, out IEnumerable<TEntry> mappedEntriesOld)
        {
            // Old entries need no mapping here because client and server types are both TEntry;
            // they are passed through as given, and stay null when none were supplied.
            mappedEntriesOld = null;
            if (entriesOld != null)
            {
                mappedEntriesOld = entriesOld;
            }
            if (entries == null)
            {
                // A null input yields null rather than an empty list, so callers must handle null
                // for the mapped entries too.
                return null;
            }
            // A null entry is replaced by a fresh CreateEntry() instance, so the result has one
            // item per input item and keeps input order.
            List<TEntry> pList = new List<TEntry>();
            foreach (TEntry pEntry in entries)
            {
                if (pEntry == null)
                {
                    pList.Add(CreateEntry());
                }
                else
                {
                    // The id is written into the incoming object itself, so the caller's instance
                    // carries the new id after mapping.
                    if (changeType == EntryDataChangeType.Add ||
                        changeType == EntryDataChangeType.Insert)
                    {
                        // Only Add and Insert get new ids; Replace, Remove and other changes keep
                        // the client's id so they still match the stored entry.
                        pEntry.Id = ListEntryBase.NextId();
                    }
                    pList.Add(pEntry);
                }
            }
            return pList;
        }

        /// <summary>
        /// Implemented to map some objects before sending them to clients by a call of DataChanged
        /// </summary>
        /// <param name="entries">Pointer to server entries that should be mapped for sending to clients</param>
        /// <returns>Entries to send to clients</returns>
        protected override IEnumerable<TEntry> MapServerToClientObjects(IEnumerable<TEntry> entries)
        {
            // Server and client entry types are the same here, so entries go to clients unchanged.
            return entries;
        }
        #endregion
    }
}
