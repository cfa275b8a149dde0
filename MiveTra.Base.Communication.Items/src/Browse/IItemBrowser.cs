using System;
using System.Collections.Generic;

namespace MiveTra.Base.Communication.Items.Browse
{
    /// <summary>
    /// IItemBrowser interface. Base interface for item file.
    /// </summary>
    public interface IItemBrowser : IDisposable
    {
        /// <summary>
        /// MoveTo changes path locally (where last call to GetItems was done).
        /// </summary>
        /// <param name="basePath">Path which has to be appended to local item path. Nothing done if basePath null or empty.</param>
        void MoveTo(string basePath);

        /// <summary>
        /// GetItems browses for items within the tree.
        /// </summary>
        /// <param name="basePath">Item exchange path, where the item tree should be browsed.</param>
        /// <param name="deep">Flag to browse the branch tree.</param>
        /// <param name="withBlob">If true, structures e.g. the TwinCAT PLC symbol type is taken into account. In this case the tree is read deep, so that each node is maximal connected to a basic value node (conversion of symbol type to basic types is required here).</param>
        /// <returns>Collection which contains all item nodes within the base path specified.</returns>
        IEnumerable<NodeInfo> GetItems(string basePath, bool deep, bool withBlob);

        /// <summary>
        /// Alignment.
        /// </summary>
        int Alignment { get; }

        /// <summary>
        /// Endianness of the PLC (PC endianness is little endian).
        /// If PLC is big endian the PlcItemManager does a byte array swapping 
        /// (on each item instance with size > 1 byte which is accessed on PLC).
        /// </summary>
        bool IsLittleEndian { get; }
    }
    
}
