/*
 * Presents a native bool attribute as a .NET bool that reads and writes the base attribute's raw
 * text.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.ExceptionServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    class BoolAttribute : Attribute, IBoolAttribute
    {
        private unsafe Library.IBoolAttribute* _attributeRef;
        private unsafe BoolAttribute()
            : base(null)
        { }
        public unsafe BoolAttribute(Library.IBoolAttribute* attributeRef)
            : base((Library.IAttribute*)attributeRef)
        {
            // Stays true if storing the pointer fails, so the finally block disposes the base.
            bool first = true; // fuer exception safeness
            try
            {
                _attributeRef = attributeRef;
                first = false;
                return;
            }
            finally
            {

                if (first)
                {
                    base.Dispose(true);
                }
            }
        }

        public bool Value
        {
            // The match is exact and case-sensitive: only "true" and "1" read as true, while
            // "True", "0", "yes" or null read as false.
            get { return A.Raw == "true" || A.Raw == "1"; }
            // Always writes lower-case "true" or "false", never "1" or "0".
            set { SetRaw(value ? "true" : "false"); }
        }

        ~BoolAttribute()
        {
            Dispose(false);
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Explicit disposal forwards from a finally block; finalizer runs call the base
            // directly.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
