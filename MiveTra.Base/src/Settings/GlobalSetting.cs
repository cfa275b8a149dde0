namespace MiveTra.Base.Settings
{
    using System;

    /// <summary>
    /// Represents a notifying configuration entry in an application settings structure, which gets or sets its
    /// values from an <see cref="SettingsManager"/> object.
    /// </summary>
    /// <typeparam name="T">The value type of the setting.</typeparam>
    public class GlobalSetting<T> : IGlobalSetting<T>
    {
        private readonly SettingsManager _SettingsManager;

        private readonly T _DefaultValue;

        private readonly Scope _Scope;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalSetting&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="settingsManager">The application settings.</param>
        /// <param name="defaultValue">The default value of this setting, if no value is found in the settings file.</param>
        /// <param name="scope">The settings scope for reading/writing.</param>
        internal GlobalSetting(
            SettingsManager settingsManager,
            T defaultValue,
            Scope scope)
        {
            _SettingsManager = settingsManager;
            _DefaultValue = defaultValue;
            _Scope = scope;
        }

        /// <summary>
        /// Gets or sets the setting path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the setting key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the setting description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the setting value.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// Occurs when the value of this global setting changed.
        /// </summary>
        public event EventHandler<SettingsChangeEventArgs<T>> Changed
        {
            // Each added handler also subscribes to the manager event again, so two handlers lead
            // to two refreshes per update; the refresh runs only while handlers remain.
            add
            {
                InternalGlobalSettingChanged += value;
                _SettingsManager.UpdateGlobalSettings += new EventHandler<ScopeEventArgs>(SettingsManagerUpdateGlobalSettings);
            }

            remove
            {
                _SettingsManager.UpdateGlobalSettings -= new EventHandler<ScopeEventArgs>(SettingsManagerUpdateGlobalSettings);
                InternalGlobalSettingChanged -= value;
            }
        }

        private event EventHandler<SettingsChangeEventArgs<T>> InternalGlobalSettingChanged;
        
        private void SettingsManagerUpdateGlobalSettings(object sender, ScopeEventArgs e)
        {
            // Updates for other scopes are ignored; the stored value is read again and compared
            // with the local copy.
            if (e.Scope == _Scope)
            {
                var xx = _SettingsManager.GetGlobalSetting(
                                            Path,
                                            Key,
                                            _Scope,
                                            _DefaultValue);
                bool isChanged = false;
                // Descriptions compare ordinally, and a change from null to text or back counts as
                // a change.
                if ((Description == null && xx.Description != null) ||
                    (Description != null && !Description.Equals(xx.Description, StringComparison.Ordinal)))
                {
                    Description = xx.Description;
                    isChanged = true;
                }

                // Value compares through Equals, so array values compare by reference and a fresh
                // array counts as changed each time.
                if ((Value == null && xx.Value != null) ||
                        (Value != null && !Value.Equals(xx.Value)))
                {
                    Value = xx.Value;
                    isChanged = true;
                }

                // One event is raised even when both description and value changed, and only after
                // both have been copied in.
                if (isChanged && InternalGlobalSettingChanged != null)
                {
                    InternalGlobalSettingChanged(this, new SettingsChangeEventArgs<T>() { Setting = this });
                }
            }
        }
    }
}
