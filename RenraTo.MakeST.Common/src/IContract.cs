using System;

namespace RenraTo.MakeST.Common
{
    /// <summary>
    /// Marked serializable so event arguments can be passed across a remoting or process boundary
    /// to subscribers; the Message property must stay serializable too.
    /// </summary>
    [Serializable()]
    public class InfoEventArgs : EventArgs
    {
        public String Message { get; set; }
    }

    public static class ConnectionInfo
    {
        /// <summary>
        /// HostName is null, so no host is fixed here; constants are compiled into callers, so
        /// changing these values requires rebuilding every client.
        /// </summary>
        public const String HostName = null;
        public const String AppName = "MiveTra.SampleApp";
        public const String InstanceName = "Test-Instance-1";
    }

    /// <summary>
    /// This interface expresses the contract of the machine
    /// </summary>
    public interface IContract
    {
        /// <summary>
        /// This property returns a general information about the control
        /// </summary>
        string ControlInfo { get; }

        /// <summary>
        /// This method calculates a hash for an input string
        /// </summary>
        /// <param name="input">String, for whitch to create a hash value</param>
        /// <returns>The hash-code for the input string as string</returns>
        String CalculateHash(String input);        

        /// <summary>
        /// This event provides a message if a current controlInfo is available 
        /// </summary>
        event EventHandler<InfoEventArgs> ControlInfoChanged;
    }
}
