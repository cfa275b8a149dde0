/*
 * Public face of one server-side list: its name, entry types, configuration, locking mode, change
 * event, and auto-save and auto-restore driven by an IAutoSaveManager.
 */
using System;
using System.Collections.Generic;

namespace MiveTra.Base.ListBase.Server
{
  /// <summary>
  /// Interface of a list-server.
  /// </summary>
  public interface IListServer
  {
    string Name { get; }
    IEnumerable<ParameterConfigBase> ParameterConfig { get; }

    Type EntryType { get; }

    IEnumerable<ViewConfig> Views { get; }

    /// <summary>
    /// This event is fired if the list content has changed
    /// </summary>
    event EventHandler<ServerListChangedEventArgs> ListChanged;

    void DoAutoSave(IAutoSaveManager manager);

    void DoAutoRestore(IAutoSaveManager manager);

    /// <summary>
    /// Kept separate from EntryType: the entry type used when transferring to clients.
    /// </summary>
    Type TransferEntryType { get; }

    ServerLockingMode LockingMode { get; }
  }
}
