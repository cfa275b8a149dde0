namespace MiveTra.Base
  {
  /// <summary>
  /// Erweitert die Startfunktionen für den Aufruf der in Fentavan Bibo verwendeten Programme
  /// </summary>
  public abstract class CommandLineBase
    {
    /// <summary>
    /// Schalter um die Dark Theme der FENTAVAN Oberfläche zu aktivieren
    /// </summary>
    [CommandLineArgument(CommandLineArgumentType.Multiple)]
    public virtual string Theme { get; set; }

    /// <summary>
    /// Schalter für die Aktivierung der Offline-Betriebsart
    /// </summary>
    [CommandLineArgument(CommandLineArgumentType.Multiple)]
    public virtual bool AV { get; set; }

    /// <summary>
    /// Schalter um über Aufrufparameter die Datenbankwurzel zu überschreiben
    /// </summary>
    [CommandLineArgument(CommandLineArgumentType.Multiple)]
    public virtual string RootPath { get; set; }

    /// <summary>
    /// Sowohl Arbeitsplatz als auch Neutraler Strang beenden.
    /// </summary>
    [CommandLineArgument(CommandLineArgumentType.Multiple)]
    public virtual bool Terminate { get; set; }
    }
  }
