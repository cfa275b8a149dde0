using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Settings
{
    /// <summary>
    /// Describes the application where the setting can be used.
    /// </summary>
    public enum Scope
    {
        /// <summary>
        /// Setting is shared by all users and applicable for all devices on the machine.
        /// </summary>
        LocalMachine = 0x00000000,
        /// <summary>
        /// Setting is only applicable to the current logged on user.
        /// </summary>
        CurrentFrameworkUser = 0x00000001,
        /// <summary>
        /// Setting is only applicable to the current logged on operating system user.
        /// </summary>
        CurrentOperatingSystemUser = 0x00000002,
        /// <summary>
        /// Same as <see cref="LocalMachine"/>.
        /// </summary>
        Machine = LocalMachine,
        /// <summary>
        /// Same as <see cref="CurrentFrameworkUser"/>.
        /// </summary>
        User = CurrentFrameworkUser
    }

    /// <summary>
    /// Provides access to application specific settings within the Framework.
    /// </summary>
    /// <remarks>
    /// IApplicationSettings can be used to store and read settings in the system context (LocalMachine), per user
    /// context (CurrentFrameworkUser) and operating system user context (CurrentOperatingSystemUser).
    /// An instance of IApplicationSettings can be obtained by using the ISettingsManager.CreateApplicationSettings()
    /// or ISettingsManager.GetOrCreateApplicationSettings() methods.
    /// </remarks>
    /// <example>
    /// The following example shows how the application can persist values inside the value container
    /// and configure the associated control.
    /// <code>
    /// private ISettingWritable&lt;bool&gt; _OptimizationActiveSetting;
    /// public OptimizationPanel(ISettingsManager settingsManager)
    /// {
    ///     InitializeComponent();
    ///     this._OptimizationActiveSetting = settingsManager.CreateApplicationSettings().GetSetting&lt;bool&gt;("NCOptimizer", "OptimizerActivated", Scope.CurrentFrameworkUser, true);
    ///     _OptimizerActivatedCheckBox.Checked = this._OptimizationActiveSetting.Value;
    /// }
    /// 
    /// private void _OptimizerActivatedCheckBox_CheckedChanged(object sender, EventArgs e)
    /// {
    ///     this._OptimizationActiveSetting.Value = _OptimizerActivatedCheckBox.Checked;
    /// }
    /// </code>
    /// </example>
    public interface IApplicationSettings
    {
        /// <summary>
        /// Gets an object, that provides access to writable settings within the container.
        /// </summary>
        /// <remarks>
        /// This setter does not persist the new value. To persist the new value call the IPersistencSettings.Save() method.
        /// </remarks>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="path">The application defined settings path.</param>
        /// <param name="key">The unique key, that describes the setting</param>
        /// <param name="scope">Determins the scope in which the setting should be handled.</param>
        /// <param name="defaultValue">The default value that will be used if no explicit value for this settings is available.</param>
        ISettingWritable<T> GetSetting<T>(string path, string key, Scope scope, T defaultValue);

        /// <summary>
        /// Gets the value with the requested path and key from the corresponding data container.
        /// </summary>
        /// <param name="path">The path of the setting(i.g. Manufacturer/Product/Feature).</param>
        /// <param name="key">The key of the setting.</param>
        /// <param name="scope">The scope.</param>
        object GetValue(string path, string key, Scope scope);

        /// <summary>
        /// Gets the value with the requested path and key from the corresponding data container.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="path">The path of the setting(i.g. Manufacturer/Product/Feature).</param>
        /// <param name="key">The key of the setting.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultValue">The default value that should be returned if nothing was specified in the container.</param>
        T GetValue<T>(string path, string key, Scope scope, T defaultValue);

        /// <summary>
        /// Set's the specified value with belonging path and key for the specified container.
        /// </summary>
        /// <param name="path">The path of the setting(i.g. Manufacturer/Product/Feature).</param>
        /// <param name="key">The key of the setting.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="value">The value.</param>
        /// <param name="description">Description for the value (not mandatory).</param>
        bool SetValue(string path, string key, Scope scope, object value, string description);

        /// <summary>
        /// If the corresponding value of the given settings changed, an event is raised.
        /// </summary>
        /// <remarks>
        /// Changed value must be persisted using the IPersistenceSettings.Save() method.
        /// </remarks>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="path">The path of the setting(i.g. Manufacturer/Product/Feature).</param>
        /// <param name="key">The key of the setting.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultValue">The default value that should be returned if nothing was specified in the container.</param>
        INotifyingSetting<T> GetSettingWithNotification<T>(string path, string key, Scope scope, T defaultValue);
    }
}
