using System;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// IProviderItem interface. Base interface for provider item.
    /// </summary>
    public interface IProviderItem : IDisposable
    {
        /// <summary>
        /// DataValue EXPERIMENTAL (I don't know if this works in all cases. A NotSupported may be thrown by underlying provider).
        /// </summary>
        ItemValueResult DataValue { get; }

        /// <summary>
        /// Connection status of the item. If provider cannot connect (e.g. because PLC is not running) this flag
        /// is false. This item provider instance is not usable. Dispose and create a new ItemProvider instance after PLC is back
        /// again.
        /// </summary>
        /// <returns>True, if item provider is connected and ready to be used.</returns>
        bool Connected { get; }

        /// <summary>
        /// Reads item value.
        /// </summary>
        /// <returns>ItemValueResult contains a result of item reading.</returns>
        ItemValueResult Read();

        /// <summary>
        /// Writes item value.
        /// </summary>
        /// <param name="value">The value to be written.</param>
        /// <returns>ItemResult contains a result of item writing.</returns>
        ItemResult Write(object value);
    }
}
