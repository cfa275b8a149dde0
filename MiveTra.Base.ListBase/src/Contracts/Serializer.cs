/*
 * Converts objects to and from byte arrays with one shared BinaryFormatter; the WCF client manager
 * uses it to ship ActionData as raw bytes. In both directions a failure is logged, with the
 * object's type or a generic message, and then the original exception is rethrown unchanged.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;
using MiveTra.Base.Logging;

namespace MiveTra.Base.ListBase.Contracts
{
  static class Serializer
  {
    // ReSharper disable InconsistentNaming
    private static readonly ILogger _Logger = LogManager.GetLogger( typeof( Serializer ) );
    // ReSharper restore InconsistentNaming

    static readonly BinaryFormatter _Formatter = new BinaryFormatter();

    public static byte[] Serialize( object o )
    {
      using( var stream = new MemoryStream() )
      {
        try
        {
          _Formatter.Serialize( stream, o );
          // After serializing, the stream position sits at the end, so it is rewound before the
          // bytes are copied out.
          stream.Seek( 0, SeekOrigin.Begin );
          var buffer = new byte[stream.Length];
          stream.Read( buffer, 0, buffer.Length );
          return buffer;
        }
        catch( Exception ex )
        {
          _Logger.Error( string.Format( CultureInfo.InvariantCulture, "Error serializing: {0}", o.GetType() ), ex );
          throw;
        }
      }
    }

    /// <summary>
    /// Returns whatever object graph the bytes hold; callers cast the result and check its type
    /// themselves.
    /// </summary>
    public static object Deserialize( byte[] data )
    {
      using( var stream = new MemoryStream( data ) )
      {
        try
        {
          object o = _Formatter.Deserialize( stream );
          return o;
        }
        catch( Exception ex )
        {
          _Logger.Error( string.Format( CultureInfo.InvariantCulture, "Error deserializing" ), ex );
          throw;
        }
      }
    }

  }
}
