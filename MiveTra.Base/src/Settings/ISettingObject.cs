namespace MiveTra.Base.Settings
{
    /// <summary>
    /// A setting as the <see cref="IQuerySettings"/> interface hands it out.
    /// </summary>
    public interface ISettingObject
    {
        /// <summary>
        /// Gets or sets the structure path of the setting.
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// Gets or sets the key of the setting.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the description of the setting.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the value of the setting.
        /// </summary>
        object Value { get; set; }
    }
}
