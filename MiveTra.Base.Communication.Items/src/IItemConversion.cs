namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Value conversion callback to be used while read or write operations.
    /// </summary>
    public interface IItemConversion
    {
        /// <summary>
        /// Converts the value which should be written to PLC.
        /// </summary>
        /// <param name="value">Logical value (= value from HMI) which has to be converted to physical (= value of PLC).</param>
        /// <returns>Physical value (= value of PLC).</returns>
        object LogicalToPhysical(object value);

        /// <summary>
        /// Converts the value which is read from PLC.
        /// </summary>
        /// <param name="value">Physical value (= value of PLC) which has to be converted to logical (= value for HMI).</param>
        /// <returns>Logical value (= value for HMI)</returns>
        object PhysicalToLogical(object value);
    }
}
