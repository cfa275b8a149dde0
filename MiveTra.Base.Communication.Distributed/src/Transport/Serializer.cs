/*
 * Turns a TransportData object into a byte array and back with one shared BinaryFormatter, for
 * TextBinaryInvocation to use on both ends of the client-server link. Any failure is logged and
 * then rethrown unchanged.
 */
using System;
using System.Linq;
using IInvocation = global::Castle.DynamicProxy.IInvocation;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml.Serialization;
using System.CodeDom;
using System.Globalization;

namespace MiveTra.Base.Communication.Distributed.Transport
{
    /// <summary>
    /// Serializes and deserializes the data that are transported between the client and the server.
    /// </summary>
    internal static class Serializer
    {
        private static readonly Base.Logging.ILogger _Logger = Base.Logging.LogManager.GetLogger(typeof(Serializer));

        private static readonly BinaryFormatter _Formatter = new BinaryFormatter();

        public static byte[] Serialize(TransportData o)
        {
            using (var stream = new MemoryStream())
            {
                try
                {
                    _Formatter.Serialize(stream, o);
                    return stream.ToArray();
                }
                catch (Exception e)
                {
                    // The message names the runtime type of the object being written. The bare
                    // throw keeps the original stack trace for the caller.
                    _Logger.Error(string.Format(CultureInfo.InvariantCulture, "Error serializing: {0}", o.GetType()), e);
                    throw;
                }
            }
        }

        public static TransportData Deserialize(byte[] data)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    object o = _Formatter.Deserialize(stream);
                    // If the bytes hold some other root type, the cast throws
                    // InvalidCastException, which is also logged and rethrown.
                    return (TransportData)o;
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Error deserializing", e);
                throw;
            }
        }
    }
}
