/*
 * Presents a native auto-index attribute as an unsigned number parsed from the base attribute's
 * raw text. It keeps the typed native pointer beside the untyped one given to the base.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.ExceptionServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    class AutoIndexAttribute : Attribute, IAutoIndexAttribute
    {
        private unsafe Library.IAutoIndexAttribute* _attributeRef;
        private unsafe AutoIndexAttribute()
            :base(null)
        { }
        public unsafe AutoIndexAttribute(Library.IAutoIndexAttribute* attributeRef)
            : base((Library.IAttribute*)attributeRef)
        {			
			// If storing the pointer throws, the finally block disposes the base so that part of
			// the object is released.
			bool first = true; // fuer exception safeness
			try 
            {
				_attributeRef = attributeRef;
				first = false;
				return;
			}
			finally 
            {
				
				if(first) 
                {	
					base.Dispose(true);
				}
			}
		}

        public uint Value
        {
            // Null raw text reads as 0 and "42" gives 42. "-1", or text above 4294967295, throws
            // OverflowException, and non-digits throw FormatException.
            get { return uint.Parse(A.Raw ?? "0", System.Globalization.CultureInfo.InvariantCulture); }
        }

        ~AutoIndexAttribute()
        {
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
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
