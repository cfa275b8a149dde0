using MiveTra.Connectors.Framework.Diagnose.Contracts;

namespace MiveTra.Connectors.Framework.Diagnose.Services
{
    /// <summary>
    /// This class is used internaly to hold a native message together with its state changes and acknowledgement data.
    /// It is converted into a <see cref="Contracts.Message"/> for the clients.
    /// </summary>
    internal class MessagePacket
    {
        #region Internal Properties

        /// <summary>
        /// Gets or sets the native message.
        /// </summary>
        public Message NativeMessage { get; set; }

        /// <summary>
        /// Gets or sets the state changes.
        /// </summary>
        public MessageStateChanges StateChanges { get; set; }

        /// <summary>
        /// Gets or sets the acknowledging operator.
        /// </summary>
        public string AcknowledgingOperator { get; set; }

        /// <summary>
        /// Gets or sets the last acknowledging operator comment.
        /// </summary>
        public string LastAcknowledgingOperatorComment { get; set; }
        #endregion Internal Properties

    }
}
