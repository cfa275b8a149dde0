/*
 * Ordered list of item nodes. set builds a fresh list from a native array of node structs, and
 * CopyTo gives another set its own list of new node objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dotNETOcci
{
    public class OCCI_ITEM_NODE_SET
    {
        private IList<OCCI_ITEM_NODE> _item_nodes;

        public IList<OCCI_ITEM_NODE> item_nodes
        {
            get
            {
                return _item_nodes;
            }

            set
            {
                _item_nodes = value;
            }
        }

        internal void CopyTo(OCCI_ITEM_NODE_SET item_node_set)
        {
            OCCI_ITEM_NODE n = null;
            // Each node is copied into a new object, so changing a node in one set does not affect
            // the other.
            item_node_set.item_nodes = new List<OCCI_ITEM_NODE>(this.item_nodes.Count);
            for (Int32 i = 0; i < this.item_nodes.Count; i++)
            {
                n = new OCCI_ITEM_NODE();
                this.item_nodes[i].CopyTo(n);
                item_node_set.item_nodes.Add(n);
            }
        }

        unsafe internal void set(tagOCCI_ITEM_NODE_SET* u_occi_item_node_set)
        {
            UInt32 i = 0;
            OCCI_ITEM_NODE item_node = null;
            
            _item_nodes = new List<OCCI_ITEM_NODE>();
            for (i = 0; i < u_occi_item_node_set->count; i++)
            {
                item_node = new OCCI_ITEM_NODE();
                // list holds a pointer to the first struct of a contiguous array; it is read as a
                // node pointer and indexed, so the address of element i is passed to the node's
                // set. A count of 0 leaves an empty list.
                item_node.set(&((*(tagOCCI_ITEM_NODE**)&(u_occi_item_node_set->list))[i]));
                
                _item_nodes.Add(item_node);
            }
        }
    }
}
