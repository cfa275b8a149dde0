/*
 * Selects when auto-saveable lists are written out. Values follow declaration order, so Never is 0
 * and is what an uninitialized field or default(AutoSavingMode) yields.
 */
namespace MiveTra.Base.ListBase.Server
{
  /// <summary>
  /// Mode of automatic saving of lists
  /// </summary>
  /// <remarks>
  /// Selection of a mode itself is not enough to change the
  /// behaviour of auto-saving. Each list must be auto-saveable.
  /// This information is given within the saving manager. This
  /// done by using the <see cref="IAutoSaveManager.SavingMode"/>
  /// and the <see cref="IAutoSaveManager.MaximumCycleTimeInSeconds"/>
  /// properties. For explanation see below:
  /// 
  /// * <see cref="Never"/>:
  /// When this mode is selected, then the lists won´t be saved. On next
  /// startup the application will have no data within the list. Additionally
  /// nobody can detect any changes that are already done since the last startup
  /// of the application.
  ///
  /// * <see cref="Immediate"/>
  /// When this mode is selected, then the lists with a enabled saving manager
  /// are saved immediately after each change of the list. A change is detected
  /// when the <see cref="IListServer.ListChanged"/> event is raised within the
  /// owning server.
  /// The used time for each saving could have negative effects on the entire 
  /// application. It is strongly discouraged to use this mode.
  /// 
  /// * <see cref="Cyclic"/>
  /// When this mode is selected, then the lists with a enabled saving manager
  /// are saved periodically in a defined time interval. See 
  /// <see cref="IAutoSaveManager.MaximumCycleTimeInSeconds"/> for information
  /// about the interval.
  /// In this mode the saving process takes much more time then immediate saving,
  /// but the application is only effected within the defined interval.
  /// This mode should always be used.
  /// 
  /// </remarks>
  public enum AutoSavingMode
  {
    /// <summary>
    /// Value 0, the default.
    /// </summary>
    Never,
    /// <summary>
    /// Value 1; a save follows every ListChanged event, so saving cost grows with the rate of
    /// changes.
    /// </summary>
    Immediate,
    /// <summary>
    /// Value 2; changes made since the last cycle are only written at the next one.
    /// </summary>
    Cyclic
  }
}
