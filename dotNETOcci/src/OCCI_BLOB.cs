/*
 * Holds a raw byte buffer together with its byte order, and offers two ways to copy it: Clone
 * returns a new object with its own array, and CopyTo fills an existing object with a fresh copy
 * of the bytes.
 */
using System;
using System.Collections.Generic;

namespace dotNETOcci
{
    public class OCCI_BLOB : ICloneable
    {
        private byte[] _data;
        private OCCI_BYTE_ORDER _byte_order;

        public byte[] data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public OCCI_BYTE_ORDER byte_order
        {
            get
            {
                return _byte_order;
            }
            set
            {
                _byte_order = value;
            }
        }

        public virtual object Clone()
        {
            OCCI_BLOB copy = null;

            copy = (OCCI_BLOB)this.MemberwiseClone();
            // MemberwiseClone shares the array, so it is replaced by a copy; without this, edits
            // to one clone's bytes would show in the other. Expects data to be non-null.
            copy.data = (byte[])this.data.Clone();

            return copy;
        }

        public override string ToString()
        {
            string str = null;

            str = "size=" + this.data.Length + ", data=";
            // BitConverter prints bytes as hyphen-separated hex pairs, so data {1, 255} gives
            // "size=2, data=01-FF".
            str = str + BitConverter.ToString(this.data);

            return str;
        }

        internal void CopyTo(OCCI_BLOB blob)
        {
            blob.data = new byte[this.data.Length];
            this.data.CopyTo(blob.data, 0);

            blob.byte_order = this.byte_order;
        }
    }
}
