/*
 * Presents a native base-index attribute as a signed integer parsed from the base attribute's raw
 * text. It stores the typed native pointer next to the untyped one handed to the base.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.ExceptionServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    class BaseIndexAttribute:Attribute,IBaseIndexAttribute
    {
        private unsafe Library.IBaseIndexAttribute* _attributeRef;
        private unsafe BaseIndexAttribute():base(null)
        { }
        public unsafe BaseIndexAttribute(Library.IBaseIndexAttribute* attributeRef)
            : base((Library.IAttribute*)attributeRef)
        {
            // Cleared only after the pointer is stored; otherwise the finally block disposes the
            // base part.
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

        public int Value
        {
            // Null raw text gives 0, and "-3" gives -3 under invariant culture. Values outside the
            // Int32 range throw OverflowException, and non-numeric text throws FormatException.
            get { return int.Parse(A.Raw ?? "0", System.Globalization.CultureInfo.InvariantCulture); }
        }

        ~BaseIndexAttribute()
        {
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Only the explicit path runs inside a finally block; finalizer runs call the base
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
