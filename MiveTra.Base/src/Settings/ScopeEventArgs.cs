namespace MiveTra.Base.Settings
{
    using System;

    /// <summary>
    /// Defines possible events passed to SettingsManager's UpdateGlobalSettings events.
    /// </summary>
    internal class ScopeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>The scope.</value>
        internal Scope Scope { get; set; }
    }
}
