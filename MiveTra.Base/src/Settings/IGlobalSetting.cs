using System;

namespace MiveTra.Base.Settings
{
    /// <summary>
    /// Describes a setting that is valid for all users.
    /// </summary>
    public interface IGlobalSetting<T> : ISetting<T>
    {
        /// <summary>
        /// This event is raised when the current value for the setting has changed by an user.
        /// </summary>
        event EventHandler<SettingsChangeEventArgs<T>> Changed;
    }
}
