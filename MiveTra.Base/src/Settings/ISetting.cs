using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Settings
{
    /// <summary>
    /// Describes a setting from a ValuesContainer.
    /// </summary>
    public interface ISetting<T>
    {
        /// <summary>
        /// Gets the path for the current setting.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets the key for the current setting.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets the description for the current setting.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the current value for the current setting.
        /// </summary>
        T Value { get; }
    }

    /// <summary>
    /// Describes a setting from a ValuesContainer that can be changed by calling the Value setter method.
    /// </summary>
    public interface ISettingWritable<T> : ISetting<T>
    {
        /// <summary>
        /// Gets or sets the value for the current setting.
        /// </summary>
        new T Value { get; set; }

        /// <summary>
        /// Gets or sets the description for the current setting.
        /// </summary>
        new string Description { get; set; }
    }
}
