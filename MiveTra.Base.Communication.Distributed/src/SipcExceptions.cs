using System;
using System.Runtime.Serialization;

namespace MiveTra.Base.Communication.Distributed
{
    #region Exceptions

    /// <summary>
    /// Thrown when a type that must be an interface (server or callback type) is not one. Serializable: it travels back to the caller inside the transport's reply.
    /// </summary>
    [Serializable]
    public class NotAnInterfaceException : Exception
    {
        public NotAnInterfaceException(string message) : base(message) {}

        protected NotAnInterfaceException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// Thrown when a client requests an interface (or instance name, or callback interface) the server has not registered. Serializable: it travels back to the caller inside the transport's reply.
    /// </summary>
    [Serializable]
    public class InterfaceNotRegisteredException : Exception
    {
        public InterfaceNotRegisteredException() {}

        public InterfaceNotRegisteredException(string message) : base(message) {}

        protected InterfaceNotRegisteredException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// Thrown when the server's instance factory returns no instance for a client. Serializable: it travels back to the caller inside the transport's reply.
    /// </summary>
    [Serializable]
    public class ServerInstanceCreationFailedException : Exception
    {
        public ServerInstanceCreationFailedException() {}

        protected ServerInstanceCreationFailedException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// Thrown when a proxy (or callback client) is called while it is not connected. Serializable: it travels back to the caller inside the transport's reply.
    /// </summary>
    [Serializable]
    public class ProxyNotConnectedException : Exception
    {
        public ProxyNotConnectedException() {}

        public ProxyNotConnectedException(string message) : base(message) {}

        protected ProxyNotConnectedException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// Thrown when a server-side call names a client that is not (or no longer) connected. Serializable: it travels back to the caller inside the transport's reply.
    /// </summary>
    [Serializable]
    public class ClientNotFoundException : Exception
    {
        public ClientNotFoundException() {}

        public ClientNotFoundException(string message) : base(message) {}

        protected ClientNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// Thrown when a server-side call names a proxy id the client has not registered. Serializable: it travels back to the caller inside the transport's reply.
    /// </summary>
    [Serializable]
    public class ProxyNotFoundException : Exception
    {
        public ProxyNotFoundException(string message) : base(message) {}

        protected ProxyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    #endregion
}
