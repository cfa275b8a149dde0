using System;

namespace MiveTra.Base.Settings
{
    /// <summary>
    /// A setting that raises the Changed event when the value otained by this setting changed.
    /// </summary>
    public interface INotifyingSetting<T> : ISetting<T>, ISettingWritable<T>
    {
        /// <summary>
        /// Is invoked when the associated setting changed for the current user context.
        /// </summary>
        event EventHandler<SettingsChangeEventArgs<T>> Changed;
    }
}
