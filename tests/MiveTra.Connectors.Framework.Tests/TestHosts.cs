/*
 * Minimal host services for the connector clients under test. The settings store answers only
 * typed global lookups, from an in-memory dictionary. The synchronizer runs every delegate at once
 * on the calling thread. The error handler records fatal exit messages instead of ending the
 * process. Tests fill or read the public collections directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MiveTra.Base.Interfaces;
using MiveTra.Base.Settings;

namespace MiveTra.Connectors.Framework.Tests
{
    /// <summary>
    /// The host program's parts the clients are handed: settings (only defaults), a thread without
    /// a dispatcher and an error handler that remembers the fatal exit.
    /// </summary>
    internal sealed class DefaultSettings : ISettingsManager
    {
        /// <summary>
        /// Keyed by path and key joined with a slash: path 'Connectors' and key 'Port' look up
        /// 'Connectors/Port'. Tests add entries here before the client reads them.
        /// </summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public T GetGlobalValue<T>(string path, string key, Scope scope, T defaultValue)
        {
            object lValue;
            // The cast to T is unchecked, so a stored value of another type throws
            // InvalidCastException. The scope argument plays no part in the lookup.
            return Values.TryGetValue(path + "/" + key, out lValue) ? (T)lValue : defaultValue;
        }

        /// <summary>
        /// Every other settings member throws, so a client touching anything beyond typed global
        /// values fails the test at once.
        /// </summary>
        public object GetGlobalValue(string path, string key, Scope scope) { throw new NotSupportedException(); }
        public IGlobalSetting<T> GetGlobalSetting<T>(string path, string key, Scope scope, T defaultValue) { throw new NotSupportedException(); }
        public IApplicationSettings CreateApplicationSettings(string instance = null) { throw new NotSupportedException(); }
        public IApplicationSettings GetOrCreateApplicationSettings(string instance = null) { throw new NotSupportedException(); }
        public IQuerySettings CreateQueryInterface() { throw new NotSupportedException(); }
    }

    internal sealed class SameThread : ISynchronizeInvoke
    {
        public bool InvokeRequired { get { return false; } }
        /// <summary>
        /// Runs the delegate synchronously and returns null, so callers get no IAsyncResult and
        /// EndInvoke yields no result.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args) { method.DynamicInvoke(args); return null; }
        public object EndInvoke(IAsyncResult result) { return null; }
        public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
    }

    internal sealed class FatalExits : IErrorHandler
    {
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Only records the text; the process keeps running so the test can assert on Messages
        /// afterwards.
        /// </summary>
        public void FatalApplicationExit(string messageText) { Messages.Add(messageText); }
    }
}
