/*
 * One node of an item tree, given by name and node type; set reads both from the native node
 * struct, and CopyTo copies them into another node.
 */
using System;

namespace dotNETOcci
{
    public class OCCI_ITEM_NODE
    {
        private String _name;
        private OCCI_NODE_TYPE _type;

        public String name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public OCCI_NODE_TYPE type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }

        internal void CopyTo(OCCI_ITEM_NODE item_node)
        {
            item_node.name = this.name;
            item_node.type = this.type;
        }

        unsafe internal void set(tagOCCI_ITEM_NODE* u_occi_item_node)
        {
            this.name = new String((sbyte*)(*(IntPtr*)&(u_occi_item_node->name)));
            // The native type code is cast straight to the enum, so values without a named member
            // are kept as plain numbers.
            this.type = (OCCI_NODE_TYPE)u_occi_item_node->type;
        }
    }
}
