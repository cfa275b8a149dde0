namespace MiveTra.Base.Settings
{
    using System;

    /// <summary>
    /// Defines event data class for a ApplicationSetting value change event.
    /// </summary>
    /// <typeparam name="T">Type of the setting value.</typeparam>
    public class SettingsChangeEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The setting.
        /// </summary>
        public ISetting<T> Setting { get; set; }
    }
}
