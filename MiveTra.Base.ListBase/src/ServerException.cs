/*
 * Serializable exception with the standard constructors; the protected one restores state from
 * SerializationInfo so that instances can be deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace MiveTra.Base.ListBase {
  [Serializable]
  public class ServerException : Exception {
    public ServerException() { }

    public ServerException(string message) : base(message) { }

    public ServerException(string message, Exception innerException) : base(message, innerException) { }

    protected ServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
