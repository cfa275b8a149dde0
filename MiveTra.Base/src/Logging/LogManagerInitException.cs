/*
 * A serializable exception type that carries only an optional message and inner exception, adding
 * no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace MiveTra.Base.Logging
{
    [Serializable]
    public class LogManagerInitException : Exception
    {
        public LogManagerInitException()
        {
        }

        public LogManagerInitException(string message)
            : base(message)
        {
        }

        public LogManagerInitException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when a serialized instance is restored; the base constructor reads back all of its
        /// state.
        /// </summary>
        protected LogManagerInitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
