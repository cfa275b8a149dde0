/*
 * Enumerator used by AttributeContainer. It passes the container object and its native handle to
 * BaseAttributeEnumerator and only overrides Dispose, forwarding the flag from inside finally
 * blocks.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
	/// <summary>

	/// Summary description for EnumeratorImpl.

	/// </summary>
	internal class AttributeContainerEnumerator : BaseAttributeEnumerator
	{
        unsafe public AttributeContainerEnumerator(object m_container, Library.NativeInterfaceClass* containerRef)
            : base(m_container, containerRef)
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // An empty try with the work in finally keeps the base clean-up from being cut off
                // by a thread abort.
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
