namespace MiveTra.Base.Communication.Items
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Factor/Offset conversion: PLC to HMI is x * Factor + Offset, HMI to PLC is (x - Offset) / Factor.
    /// A missing factor counts as 1, a missing offset as 0.
    /// </summary>
    public partial class FactorOffsetConversion
    {
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public object LogicalToPhysical(object value)
        {
            if (value == null)
            {
                return null;
            }

            return (Convert.ToDouble(value, CultureInfo.InvariantCulture) - (Offset ?? 0)) / (Factor ?? 1);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public object PhysicalToLogical(object value)
        {
            if (value == null)
            {
                return null;
            }

            return Convert.ToDouble(value, CultureInfo.InvariantCulture) * (Factor ?? 1) + (Offset ?? 0);
        }
    }
}
