namespace MiveTra.Base.Settings
{
    using System;

    /// <summary>
    /// Represents a configuration entry in an application settings structure, which gets or sets its
    /// values from an <see cref="ApplicationSettings"/> object.
    /// </summary>
    /// <typeparam name="T">The value type of the setting.</typeparam>
    internal class NotifyingSetting<T> : NotifyingSettingBase, INotifyingSetting<T>
    {
        private readonly T _DefaultValue;

        private readonly ApplicationSettings _ApplicationSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotifyingSetting&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="applicationSettings">The application settings.</param>
        /// <param name="path">The structure path of the setting in the file.</param>
        /// <param name="key">The key of this setting.</param>
        /// <param name="scope">The settings scope.</param>
        /// <param name="defaultValue">The default value of this setting, if no value is found in the settings file.</param>
        internal NotifyingSetting(
            ApplicationSettings applicationSettings,
            string path,
            string key,
            Scope scope,
            T defaultValue)
        {
            _ApplicationSettings = applicationSettings;
            InternalScope = scope;
            InternalPath = path;
            InternalKey = key;
            _DefaultValue = defaultValue;
        }

        /// <summary>
        /// Gets the setting path.
        /// </summary>
        public string Path
        {
            get
            {
                return InternalPath;
            }
        }

        /// <summary>
        /// Gets the setting key.
        /// </summary>
        public string Key
        {
            get
            {
                return InternalKey;
            }
        }

        /// <summary>
        /// Gets or sets the setting description.
        /// </summary>
        public string Description
        {
            get
            {
                return _ApplicationSettings.GetDescription(InternalPath, InternalKey, InternalScope);
            }

            set
            {
                _ApplicationSettings.SetDescription(InternalPath, InternalKey, InternalScope, value);
            }
        }

        /// <summary>
        /// Gets or sets the setting value.
        /// </summary>
        public T Value
        {
            get
            {
                // Every read goes through the application settings, so this object holds no copy
                // of the value and the stored default is returned only when no entry is found.
                return _ApplicationSettings.GetValue<T>(InternalPath, InternalKey, InternalScope, _DefaultValue);
            }

            set
            {
                // The current description is read and passed along with the new value, so setting
                // the value keeps the existing description.
                _ApplicationSettings.SetValue(InternalPath, InternalKey, InternalScope, value, Description);
            }
        }

        /// <summary>
        /// Occurs when the value of this setting changed.
        /// </summary>
        public event EventHandler<SettingsChangeEventArgs<T>> Changed;

        /// <summary>
        /// Invokes the setting changed.
        /// </summary>
        internal override void InvokeSettingChanged()
        {
            // Copying the delegate to a local first means a listener removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            EventHandler<SettingsChangeEventArgs<T>> handler = Changed;
            if (handler != null)
            {
                // Handlers receive this instance as both sender and setting, so reading Value
                // inside a handler goes back to the application settings and sees the stored
                // value.
                handler(
                    this,
                    new SettingsChangeEventArgs<T>
                        {
                            Setting = this
                        });
            }
        }
    }
}
