using System.Linq;
using System;


namespace MiveTra.Base
  {
  /// <summary>
  /// Stellt allgemeine Programmaufrufparameter bereit
  /// </summary>
  public static class BaseArguments
    {
    static CommandLineBase _Arguments;
    /// <summary>
    /// Initialisiert das Objekt der bekannten Aufrufparameter und liefert es zurück
    /// </summary>
    public static CommandLineBase Arguments
      {
      get {
        // Lazy initialisation without a lock, so two threads reading at the same time may each
        // parse and one result replaces the other.
        if(_Arguments==null)
          {
          _Arguments=new BaseCommandLines();
          string[] args=Environment.GetCommandLineArgs();
          // Element 0 of GetCommandLineArgs is the program path, so it is skipped before parsing.
          args=args.Skip(1).ToArray();

          // Parse errors go to a reporter that does nothing, so invalid switches are dropped
          // silently and the rest keep their defaults.
          CommandLineParser.Parse<CommandLineBase>(args, _Arguments, ZeroCommandLineErrorReporter);
          }
        return _Arguments;
        }
      }

    private static void ZeroCommandLineErrorReporter(string message)
      {
      }

    class BaseCommandLines: CommandLineBase
      {
      public BaseCommandLines()
        {
        }
      }
    }
  }
