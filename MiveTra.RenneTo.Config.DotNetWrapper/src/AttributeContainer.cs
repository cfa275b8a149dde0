/*
 * Specializes AttributeCollection for containers. It builds the handle through the base
 * constructor, enumerates with AttributeContainerEnumerator, and its Dispose passes the disposing
 * flag unchanged to the base.
 */
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;


namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class AttributeContainer :AttributeCollection
    {
        unsafe public AttributeContainer(Library.NativeInterfaceClass* u_interfaceClass) :
            base(u_interfaceClass)
        {
        }

        unsafe public override System.Collections.Generic.IEnumerator<IAttribute> GetEnumerator()
        {
            return new AttributeContainerEnumerator(this, _container);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The base call sits in a finally block, which a thread abort cannot interrupt on
                // .NET Framework, so the handle clean-up runs to the end.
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
                try
                {
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
