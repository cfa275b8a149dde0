/*
 * List of item properties. set fills a new list from the native array of property structs, using
 * count for its length, and CopyTo builds a list of new property objects in another set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dotNETOcci
{
    public class OCCI_ITEM_PROPERTY_SET
    {
        private IList<OCCI_ITEM_PROPERTY> _properties;

        public IList<OCCI_ITEM_PROPERTY> properties
        {
            get
            {
                return _properties;
            }
            set 
            {
                _properties = value; 
            }
        }

        internal void CopyTo(OCCI_ITEM_PROPERTY_SET item_property_set)
        {
            OCCI_ITEM_PROPERTY p = null;

            // Capacity is preset to the source count; each property gets its own object, though
            // its inner value data stays shared, as OCCI_ITEM_PROPERTY.CopyTo does.
            item_property_set.properties = new List<OCCI_ITEM_PROPERTY>(this.properties.Count);
            for (Int32 i = 0; i < this.properties.Count; i++)
            {
                p = new OCCI_ITEM_PROPERTY();
                this.properties[i].CopyTo(p);
                item_property_set.properties.Add(p);
            }
        }

        unsafe internal void set(tagOCCI_ITEM_PROPERTY_SET* u_occi_item_property_set)
        {
            UInt32 i = 0;
            OCCI_ITEM_PROPERTY p = null;
            
            this.properties = new List<OCCI_ITEM_PROPERTY>();
            for (i = 0; i < u_occi_item_property_set->count; i++)
            {
                p = new OCCI_ITEM_PROPERTY();
                // list points to a contiguous array of property structs; element i's address is
                // passed so each property converts its own name and value.
                p.set(&((*(tagOCCI_ITEM_PROPERTY**)&(u_occi_item_property_set->list))[i]));
                
                this.properties.Add(p);
            }
        }
    }
}
