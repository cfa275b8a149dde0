using System;

namespace MiveTra.Base
{
    /// <summary>
    /// The data of the events of the <see cref="WindowMessageReceiver"/>.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(WindowMessage message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets the received message.
        /// </summary>
        public WindowMessage Message { get; private set; }
    }
}
