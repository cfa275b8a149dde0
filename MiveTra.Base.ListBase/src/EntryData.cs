/*
 * Describes one change to a list's entries (add, insert, remove, modify or clear) as a
 * serializable message. It carries the affected entries, optional original entries, a target id,
 * an id list and auto-lock flags. The generic class copies the input sequences. The non-generic
 * subclass fixes the entry type to ListEntryBase and offers factory methods that fill the right
 * combination of fields for each change type. Also holds the localized header types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiveTra.Base.Logging;

namespace MiveTra.Base.ListBase
{
  [Serializable]
  public class EntryData<T> where T : IListServerEntryBase
  {
    /// <summary>
    /// Input sequences are copied into new lists, so later changes to the caller's collections do
    /// not alter the message. For Remove with entries, Ids is derived from them: entries with Id 4
    /// and 9 give Ids {4, 9}.
    /// </summary>
    public EntryData( EntryDataChangeType type, IEnumerable<T> entries = null, long? id = null,
      IEnumerable<T> orgEntries = null, bool? autoLock = null, bool? autoUnlock = null )
    {
      ChangeType = type;
      AutoLock = autoLock;
      AutoUnlock = autoUnlock;
      if( entries != null ) Entries = new List<T>( entries );
      if( orgEntries != null ) OrgEntries = new List<T>( orgEntries );
      Id = id;
      if( ChangeType == EntryDataChangeType.Remove && Entries != null ) Ids = Entries.Select( p => p.Id ).ToArray();
    }
    /// <summary>
    /// Lets subclasses set the properties themselves, as the id-only constructor below does.
    /// </summary>
    protected EntryData() {}

    public EntryDataChangeType ChangeType { get; protected set; }
    public IEnumerable<T> Entries { get; protected set; }
    public IEnumerable<T> OrgEntries { get; protected set; }
    public long? Id { get; set; }
    public bool? AutoLock { get; protected set; }
    public bool? AutoUnlock { get; protected set; }
    public IEnumerable<long> Ids { get; set; }

    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.AppendFormat( "EntryData: '{0}'", ChangeType );
      if( Ids != null ) sb.AppendFormat( " Ids: '{0}'", String.Join( ";", Ids ) );
      if( Id != null ) sb.AppendFormat( " Id: '{0}'", Id );
      // Entries and original entries are listed by id with null entries skipped, for example
      // "EntryData: 'Remove' Ids: '4;9' Entries: '4;9'".
      if( Entries != null ) sb.AppendFormat( " Entries: '{0}'", String.Join( ";", Entries.Where( p => p != null ).Select( q => q.Id ) ) );
      if( OrgEntries != null ) sb.AppendFormat( " OrgEntries: '{0}'", String.Join( ";", OrgEntries.Where( p => p != null ).Select( q => q.Id ) ) );
      return sb.ToString();
    }
  }

  [Serializable]
  public class EntryData : EntryData<ListEntryBase>
  {
    /// <summary>
    /// The non-nullable lock flags reach the base as false, never as null.
    /// </summary>
    public EntryData( EntryDataChangeType type, IEnumerable<ListEntryBase> entries = null, long? id = null,
                      IEnumerable<ListEntryBase> orgEntries = null, bool autoLock = false, bool autoUnlock = false )
      : base( type, entries, id, orgEntries, autoLock, autoUnlock )
    { }

    /// <summary>
    /// Id-only constructor: Entries, OrgEntries, Id and the lock flags stay null, and Ids becomes
    /// an array copy, or stays null for null input.
    /// </summary>
    public EntryData( EntryDataChangeType type, IEnumerable<long> ids )
    {
      ChangeType = type;
      if( ids != null ) Ids = ids.ToArray();
    }

    public static EntryData CreateAdd( bool autoLock = false )
    {
      return new EntryData( EntryDataChangeType.Add, null, null, null, autoLock );
    }

    public static EntryData CreateAdd<TEntry>( TEntry item, bool autoLock = false )
      where TEntry : ListEntryBase
    {
      // A null item gives an Add with Entries null rather than a one-element list holding null.
      return item != null ? new EntryData( EntryDataChangeType.Add, new[] { item }, null, null, autoLock ) : new EntryData( EntryDataChangeType.Add, null, null, null, autoLock );
    }

    public static EntryData CreateAddRange<TEntry>( IEnumerable<TEntry> items, bool autoLock = false )
      where TEntry : ListEntryBase
    {
      if (items == null) throw new ArgumentNullException("items");
      TEntry[] arr = items.ToArray();
      return new EntryData(EntryDataChangeType.Add, arr, null, null, autoLock);
    }

    public static EntryData CreateClear()
    {
      return new EntryData( EntryDataChangeType.Clear );
    }

    public static EntryData CreateInsert<TEntry>( long id, TEntry item = null, bool autoLock = false )
      where TEntry : ListEntryBase
    {
      // Id is always set; a null item leaves Entries null.
      return item != null ? new EntryData( EntryDataChangeType.Insert, new ListEntryBase[] { item }, id, null, autoLock )
                          : new EntryData( EntryDataChangeType.Insert, null, id, null, autoLock );
    }

    public static EntryData CreateInsertRange<TEntry>( long id, IEnumerable<TEntry> items, bool autoLock = false )
      where TEntry : ListEntryBase
    {
      if( items == null ) throw new ArgumentNullException( "items" );
      // Reuses the input when it is already an array instead of enumerating it again.
      var arr = items as TEntry[] ?? items.ToArray();
      return new EntryData( EntryDataChangeType.Insert, arr.ToArray(), id, null, autoLock );
    }

    public static EntryData CreateRemove( long id )
    {
      // The single id is wrapped in a one-element array, so Ids holds exactly that id.
      return new EntryData( EntryDataChangeType.Remove, new[] { id } );
    }

    public static EntryData CreateRemove( IEnumerable<long> ids )
    {
      return new EntryData( EntryDataChangeType.Remove, ids );
    }

    public static EntryData CreateRemove<TEntry>( IEnumerable<TEntry> ids )
      where TEntry : ListEntryBase
    {
      // Only the entries' ids are kept; Entries itself stays null in the message.
      return new EntryData( EntryDataChangeType.Remove, ids.Select( p => p.Id ).ToArray() );
    }

    public static EntryData CreateModify<TEntry>( long id, TEntry item, TEntry orgItem = null, bool autoLock = false, bool autoUnlock = false )
      where TEntry : ListEntryBase
    {
      // A null item throws; orgItem is optional and becomes a one-element OrgEntries when given.
      if( item == null ) throw new ArgumentNullException( "item" );
      ListEntryBase[] orgItemArr = null;
      if( orgItem != null ) orgItemArr = new ListEntryBase[] { orgItem };
      return new EntryData( EntryDataChangeType.Modify, new ListEntryBase[] { item }, id, orgItemArr, autoLock, autoUnlock );
    }

    public static EntryData CreateModify<TEntry>( TEntry item, TEntry orgItem = null, bool autoLock = false, bool autoUnlock = false )
      where TEntry : ListEntryBase
    {
      if ( item == null ) throw new ArgumentNullException( "item" );
      ListEntryBase[] orgItemArr = null;
      if ( orgItem != null ) orgItemArr = new ListEntryBase[] { orgItem };
      // Same as the overload above, but Id is taken from item.Id.
      return new EntryData( EntryDataChangeType.Modify, new ListEntryBase[] { item }, item.Id, orgItemArr, autoLock, autoUnlock );
    }

    public static EntryData CreateModify<TEntry>(IEnumerable<TEntry> items, IEnumerable<TEntry> orgItems = null, 
      bool autoLock = false, bool autoUnlock = false)
      where TEntry : ListEntryBase
    {
      if (items == null) throw new ArgumentNullException("items");
      TEntry[] orgItemArr = null;
      if (orgItems != null) orgItemArr = orgItems.ToArray();
      // Id stays null for a multi-entry modify, so each entry is identified by its own Id.
      return new EntryData(EntryDataChangeType.Modify, items.ToArray<ListEntryBase>(), null, orgItemArr, autoLock, autoUnlock);
    }
  }

  /// <summary>
  /// Common base for objects that carry a key to be localized, such as LocalizedHeader and
  /// LocalizedLockingResult.
  /// </summary>
  [Serializable]
  public abstract class LocalizedObjectBase
  {
    protected LocalizedObjectBase()
    {
    }
  }

  /// <summary>
  /// Pairs a header key with its localized text.
  /// </summary>
  [Serializable]
  public class LocalizedHeader : LocalizedObjectBase
  {
    public string HeaderKey { get; set; }
    public string LocalizedText { get; set; }

    public LocalizedHeader()
    {
    }
  }
}
