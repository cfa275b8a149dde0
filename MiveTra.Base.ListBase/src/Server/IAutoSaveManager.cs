/*
 * Supplies saving mode and cycle length to lists during auto-save and restore, and lets a list's
 * recorded changes be reset.
 */
namespace MiveTra.Base.ListBase.Server
{
  /// <summary>
  /// Parameter manager class for the optional automatic saving and
  /// restoring of lists.
  /// </summary>
  public interface IAutoSaveManager
  {
    /// <summary>
    /// Mode of saving lists that are supporting auto-saving
    /// </summary>
    AutoSavingMode SavingMode { get; }

    int MaximumCycleTimeInSeconds { get; }
    object Tag { get; set; }

    void ResetListChanges(IListServer list);
  }
}
