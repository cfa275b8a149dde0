/*
 * Keeps one setting's value and description in memory and writes both back through
 * ApplicationSettings whenever either is assigned, while CurrentFrameworkUserChanged reloads them
 * without writing. Path and Key are passed to every store call, so they decide where the setting
 * is read and written.
 */
namespace MiveTra.Base.Settings
{
    using System;

    using MiveTra.Base.Interfaces;

    /// <summary>
    /// A setting of an application; setting Value or Description saves it.
    /// </summary>
    internal class SettingWritable<T> : ISettingWritable<T>
    {
        private readonly ApplicationSettings _ApplicationSettings;

        private readonly Scope _Scope;

        /// <summary>
        /// What the reload falls back to when the store has nothing for the new user; the setters
        /// never change it.
        /// </summary>
        private readonly T _DefaultValue;

        private T _Value;

        private string _Description;

        internal SettingWritable(
            IErrorHandler errorHandler,
            CustomerSettings customerSettings,
            CustomSetting setting,
            ApplicationSettings applicationSettings,
            Scope scope,
            string description,
            T value,
            T defaultValue)
        {
            _ApplicationSettings = applicationSettings;
            _Scope = scope;
            _Description = description;
            _Value = value;
            _DefaultValue = defaultValue;
        }

        public string Path { get; set; }

        public string Key { get; set; }

        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                _Description = value;
                // The whole setting is stored each time, so the current value is written again
                // along with the new description.
                _ApplicationSettings.SetValue(Path, Key, _Scope, _Value, value);
            }
        }

        public T Value
        {
            get
            {
                return _Value;
            }

            set
            {
                _Value = value;
                // Likewise, the unchanged description is written along with the new value.
                _ApplicationSettings.SetValue(Path, Key, _Scope, value, _Description);
            }
        }

        /// <summary>
        /// Reads the value of the new framework user.
        /// </summary>
        internal void CurrentFrameworkUserChanged(object sender, EventArgs e)
        {
            // Assigns the fields directly instead of going through the properties, so a reload
            // never writes back to the store. A missing description becomes an empty string, never
            // null.
            _Value = _ApplicationSettings.GetValue(Path, Key, _Scope, _DefaultValue);
            _Description = _ApplicationSettings.GetDescription(Path, Key, _Scope) ?? string.Empty;
        }
    }
}
