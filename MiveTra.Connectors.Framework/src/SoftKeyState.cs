using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// The current state of a soft key.
    /// </summary>
    public class SoftKeyState
    {
        /// <summary>
        /// The icon (base-64 encoded).
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// The soft key state.
        /// </summary>
        public MachineDeviceState State { get; set; }
    }
}
