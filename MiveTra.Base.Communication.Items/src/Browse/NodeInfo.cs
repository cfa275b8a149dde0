using System.Collections.Generic;

namespace MiveTra.Base.Communication.Items.Browse {
    /// <summary>
    /// Holds information about an inner tree node inside a DAIS / OCCI Itemtree.
    /// </summary>
    public abstract class NodeInfo : ItemNodeBase {
        /// <summary>
        /// Children of the tree node
        /// </summary>
        public IEnumerable<ItemNodeBase> Children { get; protected set; }

        /// <summary>
        /// Protected ctor to prevent ctor being called directly...
        /// </summary>
        protected NodeInfo() { }
    }
}
