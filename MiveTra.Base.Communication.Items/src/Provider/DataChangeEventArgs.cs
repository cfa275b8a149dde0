/*
 * Carries one OCCI data-change notification: a group id, a transaction counter, and lists of group
 * indexes, item values and item qualities.
 */
namespace MiveTra.Base.Communication.Items.Provider
{
  using System;
  using System.Collections.Generic;

  using dotNETOcci;

  internal class DataChangeEventArgs : EventArgs
  {
    internal int GroupId { get; set; }

    internal IList<uint> GroupIndexes { get; set; }

    internal IList<OCCI_VALUE> ItemValues { get; set; }

    internal IList<OCCI_ITEM_QUALITY> ItemQualities { get; set; }

    internal int TransactionCounter { get; set; }
  }
}
