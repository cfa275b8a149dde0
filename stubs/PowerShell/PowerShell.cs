// Stand-in for System.Management.Automation (Windows PowerShell): only the members log4netExt
// (CreateOSTableWithPS) calls. No PowerShell engine exists here: a runspace opens and closes, a
// pipeline collects its commands, and invoking it throws NotSupportedException, so callers take
// their error path (the T-SQL fallback).
using System.Collections.ObjectModel;

namespace System.Management.Automation
    {
    /// <summary>Wraps one pipeline output object.</summary>
    public class PSObject
        {
        }
    }

namespace System.Management.Automation.Runspaces
    {
    public static class RunspaceFactory
        {
        public static Runspace CreateRunspace()
            {
            return new Runspace();
            }
        }

    public class Runspace
        {
        private bool _IsOpen;

        public void Open() { _IsOpen = true; }

        public void Close() { _IsOpen = false; }

        public Pipeline CreatePipeline()
            {
            if (!_IsOpen)
                throw new InvalidOperationException("Runspace is not open");
            return new Pipeline();
            }
        }

    public class Pipeline : IDisposable
        {
        private readonly Collection<Command> _Commands = new Collection<Command>();
        private readonly PipelineReader<PSObject> _Output = new PipelineReader<PSObject>();

        public Collection<Command> Commands { get { return _Commands; } }

        public PipelineReader<PSObject> Output { get { return _Output; } }

        public Collection<PSObject> Invoke()
            {
            throw new NotSupportedException("PowerShell is not available: cannot run '" +
                (_Commands.Count > 0 ? _Commands[0].CommandText : string.Empty) + "'");
            }

        public void Dispose() { }
        }

    public class PipelineReader<T>
        {
        /// <summary>No engine runs, so a pipeline never has output.</summary>
        public Collection<T> ReadToEnd()
            {
            return new Collection<T>();
            }
        }

    public class Command
        {
        private readonly CommandParameterCollection _Parameters = new CommandParameterCollection();

        public Command(string command)
            {
            CommandText = command;
            }

        public string CommandText { get; private set; }

        public CommandParameterCollection Parameters { get { return _Parameters; } }
        }

    public class CommandParameter
        {
        public CommandParameter(string name, object value)
            {
            Name = name;
            Value = value;
            }

        public string Name { get; private set; }

        public object Value { get; private set; }
        }

    public class CommandParameterCollection : Collection<CommandParameter>
        {
        public void Add(string name, object value)
            {
            Add(new CommandParameter(name, value));
            }
        }
    }
