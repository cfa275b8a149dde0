// Stand-in for System.Management.Automation (Windows PowerShell): only the members log4netExt
// (CreateOSTableWithPS) calls. No PowerShell engine exists here: a runspace opens and closes, a
// pipeline collects its commands, and invoking it throws NotSupportedException, so callers take
// their error path (the T-SQL fallback).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation
    {
    /// <summary>Wraps one pipeline output object.</summary>
    public class PSObject
        {
        private readonly object _BaseObject;

        public PSObject(object obj)
            {
            _BaseObject = obj;
            }

        public override string ToString()
            {
            return _BaseObject == null ? string.Empty : _BaseObject.ToString();
            }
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
        public bool IsOpen { get; private set; }

        public void Open() { IsOpen = true; }

        public void Close() { IsOpen = false; }

        public Pipeline CreatePipeline()
            {
            if (!IsOpen)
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
        private readonly List<T> _Items = new List<T>();

        public Collection<T> ReadToEnd()
            {
            Collection<T> lResult = new Collection<T>(new List<T>(_Items));
            _Items.Clear();
            return lResult;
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
