using System;

namespace MiveTra.Base.Communication.Items.Browse
{
    /// <summary>
    /// Describes the permissions for the node.
    /// </summary>
    [Flags]
    public enum AccessRights
    {
        /// <summary>
        /// No permission
        /// </summary>
        None = 0,
        /// <summary>
        /// Read permission
        /// </summary>
        Read = 1,
        /// <summary>
        /// Write permission
        /// </summary>
        Write = 2,
        /// <summary>
        /// Read/write permission
        /// </summary>
        ReadWrite = Read | Write,
    }
}
