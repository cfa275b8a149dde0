/*
 * Declares attributes for properties that receive command-line arguments, along with how often
 * each argument may appear. Both concrete attributes store a CommandLineArgumentType through the
 * shared base class. Their parameterless constructors default it to AtMostOnce. The base class
 * also carries an optional Description, and CommandLineArgumentAttribute adds an optional explicit
 * Name.
 */
using System;

namespace MiveTra.Base
  {
  /// <summary>
  /// Base class für Attrribute für die Argumenteübergabe der Anwendungen
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public abstract class CommandLineArgumentBaseAttribute: Attribute
    {
    readonly CommandLineArgumentType _ArgType;
    protected CommandLineArgumentBaseAttribute(CommandLineArgumentType argType)
      {
      _ArgType=argType;
      }
    /// <summary>
    /// Anzahl der Argumente im Commandline
    /// </summary>
    public CommandLineArgumentType ArgType
      {
      get {
        return _ArgType;
        }
      }
    /// <summary>
    /// Erklärung des Commandline
    /// </summary>
    public string Description { get; set; }
    }

  /// <summary>
  /// Attribute für die Argumenteübergabe der Anwendungen
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class CommandLineArgumentAttribute: CommandLineArgumentBaseAttribute
    {
    private string _Name;
    public CommandLineArgumentAttribute():base(CommandLineArgumentType.AtMostOnce)
      { }
    public CommandLineArgumentAttribute(CommandLineArgumentType argType):base(argType)
      {
      }

    /// <summary>
    /// True while Name is null, which means no explicit argument name was given for the property.
    /// </summary>
    internal bool DefaultName
      {
      get {
        return null==_Name;
        }
      }

    /// <summary>
    /// Setting Name back to null makes DefaultName true again.
    /// </summary>
    public string Name
      {
      get {
        return _Name; 
        }
      set {
        _Name=value;
        }
      }
    }

  /// <summary>
  /// Has no Name of its own, only the argument type and Description from the base class.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class CommandLineDefaultArgumentAttribute: CommandLineArgumentBaseAttribute
    {
    public CommandLineDefaultArgumentAttribute():base(CommandLineArgumentType.AtMostOnce)
      { }
    public CommandLineDefaultArgumentAttribute(CommandLineArgumentType argType):base(argType)
      { }
    }
  }
