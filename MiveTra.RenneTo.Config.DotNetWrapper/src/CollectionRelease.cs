/*
 * Ends each wrapper collection's ownership of the native holder behind its _container pointer. The
 * list classes free through Module1.delete, AttributeCollection and ValidationInfoCollection
 * through NativeGlobals.Delete, ValidationInterfaceContainer through NativeHeap.delete, and the
 * remaining collections through Marshal.FreeHGlobal.
 */
using System;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    // Release members of the decompiled collections: each frees its container holder with the
    // allocator that made it and clears the field, so a second call does nothing.

    internal partial class DefaultElementDescriptionList
    {
        /// <summary>
        /// The field is cleared only after the delete, because clearing it first would lose the
        /// pointer that has to be freed.
        /// </summary>
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                // The cast to void* lets one delete routine take every handle type.
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class NamedDefaultElementDescriptionList
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class DefaultElementValueDescriptionList
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class AttributeDescriptionList
    {
        /// <summary>
        /// Frees the same way as the list classes above; only the method name differs.
        /// </summary>
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class BaseElementDescriptionList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class DocumentDescriptionList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class DocumentList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class ElementDescriptionList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class EnumTypeDescriptionList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class MetaDataList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class NlsTextErrorList
    {
        private unsafe void OnFinalize()
        {
            if (_container != null)
            {
                global::Module1.delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class AttributeCollection
    {
        /// <summary>
        /// This pair frees through NativeGlobals.Delete, so any change to how either class
        /// allocates its holder has to change this call with it.
        /// </summary>
        private unsafe void clearContainer()
        {
            if (_container != null)
            {
                NativeGlobals.Delete((void*)_container);
                _container = null;
            }
        }
    }

    internal partial class ValidationInfoCollection
    {
        private unsafe void clearContainer()
        {
            if (_container != null)
            {
                NativeGlobals.Delete((void*)_container);
                _container = null;
            }
        }
    }

    partial class ValidationInterfaceContainer
    {
        /// <summary>
        /// ValidationInterfaceContainer is the only class here that uses NativeHeap.delete.
        /// </summary>
        private unsafe void FreeContainer()
        {
            if (_container != null)
            {
                NativeHeap.delete((void*)_container);
                _container = null;
            }
        }
    }

    partial class ElementCollection
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                // Marshal.FreeHGlobal releases memory from Marshal.AllocHGlobal, so these holders
                // have to be allocated that way. The pointer is cast to IntPtr because FreeHGlobal
                // takes no raw pointer.
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)_container);
                _container = null;
            }
        }
    }

    partial class AppendableDescriptionCollection
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)_container);
                _container = null;
            }
        }
    }

    partial class DocumentChangeCollection
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)_container);
                _container = null;
            }
        }
    }

    partial class DocumentCommentCollection
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)_container);
                _container = null;
            }
        }
    }

    partial class StringListCollection
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)_container);
                _container = null;
            }
        }
    }

    partial class ChildDescriptionCollection
    {
        private unsafe void ReleaseContainer()
        {
            if (_container != null)
            {
                // FreeHGlobal releases only this one block; anything the holder itself points to
                // is not freed by this call.
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)_container);
                _container = null;
            }
        }
    }
}
