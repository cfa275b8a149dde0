// Native face of the configuration engine: every pointer type the wrapper uses is an unmanaged
// struct holding the GCHandle of the managed engine object it stands for (see Native.cs).
using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>
    /// Each of these structs has one GCHandle as its only field. A GCHandle wraps a single IntPtr,
    /// so the struct's first pointer-sized bytes are that handle's IntPtr, which IDocumentPart
    /// reads and writes as *(IntPtr*)self.
    /// </summary>
    public struct IHome
    {
        /// <summary>
        /// A default struct holds an unallocated handle, whose IsAllocated is false.
        /// </summary>
        public GCHandle Handle;
    }

    public struct IDocumentManager
    {
        public GCHandle Handle;
    }

    public struct IDocument
    {
        public GCHandle Handle;
    }

    public struct IElement
    {
        public GCHandle Handle;
    }

    public struct IAttribute
    {
        public GCHandle Handle;
    }

    public struct IAutoIndexAttribute
    {
        public GCHandle Handle;
    }

    public struct IBaseIndexAttribute
    {
        public GCHandle Handle;
    }

    public struct IBoolAttribute
    {
        public GCHandle Handle;
    }

    public struct IDateAttribute
    {
        public GCHandle Handle;
    }

    public struct IDllAttribute
    {
        public GCHandle Handle;
    }

    public struct IDoubleAttribute
    {
        public GCHandle Handle;
    }

    public struct IEnumAttribute
    {
        public GCHandle Handle;
    }

    public struct IEnumListAttribute
    {
        public GCHandle Handle;
    }

    public struct IEnumListModifiableAttribute
    {
        public GCHandle Handle;
    }

    public struct IEnumModifiableAttribute
    {
        public GCHandle Handle;
    }

    public struct IFileAttribute
    {
        public GCHandle Handle;
    }

    public struct IFormulaAttribute
    {
        public GCHandle Handle;
    }

    public struct IGeneratedAttribute
    {
        public GCHandle Handle;
    }

    public struct IIndexAttribute
    {
        public GCHandle Handle;
    }

    public struct ILinkAttribute
    {
        public GCHandle Handle;
    }

    public struct ILongAttribute
    {
        public GCHandle Handle;
    }

    public struct INlsAttribute
    {
        public GCHandle Handle;
    }

    public struct INotDefinedAttribute
    {
        public GCHandle Handle;
    }

    public struct ISetAttribute
    {
        public GCHandle Handle;
    }

    public struct IStringAttribute
    {
        public GCHandle Handle;
    }

    public struct IAppendableElementDescription
    {
        public GCHandle Handle;
    }

    public struct IAttributeDescription
    {
        public GCHandle Handle;
        /// <summary>
        /// Members of these nested enums take the values 0, 1, 2 and so on in the order written, so
        /// inserting or reordering a member changes the number of every later one.
        /// </summary>
        public enum AttributeType { ATTRIBUTETYPE_REQUIRED, ATTRIBUTETYPE_OPTIONAL }
        public enum PermissionType { PERMISSIONTYPE_READ, PERMISSIONTYPE_READWRITE }
        public enum PresentationType { PRESENTATIONTYPE_DEFAULT, PRESENTATIONTYPE_INVISIBLE, PRESENTATIONTYPE_READONLY }
        public enum ValidationType { VALIDATIONTYPE_NONE, VALIDATIONTYPE_REGEXP, VALIDATIONTYPE_FORMULA, VALIDATIONTYPE_MINMAX, VALIDATIONTYPE_STARTANDOFFSET, VALIDATIONTYPE_SPRINTFFORMAT, VALIDATIONTYPE_XPATHLINKVALUE }
        /// <summary>
        /// VALUETYPE_NOTDEFINED is 0, which is also the value of a default ValueType.
        /// </summary>
        public enum ValueType { VALUETYPE_NOTDEFINED, VALUETYPE_LONG, VALUETYPE_STRING, VALUETYPE_BOOL, VALUETYPE_DOUBLE, VALUETYPE_ENUM, VALUETYPE_ENUM_LIST, VALUETYPE_ENUM_MODIFIABLE, VALUETYPE_ENUM_LIST_MODIIFABLE, VALUETYPE_NLS, VALUETYPE_INDEX, VALUETYPE_BASE_INDEX, VALUETYPE_GENERATED, VALUETYPE_FILE, VALUETYPE_LINK, VALUETYPE_DLL, VALUETYPE_FORMULA, VALUETYPE_AUTO_INDEX, VALUETYPE_DATE, VALUETYPE_SET }
    }

    public struct IBaseElementDescription
    {
        public GCHandle Handle;
    }

    public struct IChildElementDescription
    {
        public GCHandle Handle;
    }

    public struct IDefaultElementDescription
    {
        public GCHandle Handle;
    }

    public struct IDefaultElementValueDescription
    {
        public GCHandle Handle;
    }

    public struct IDocumentChange
    {
        public GCHandle Handle;
        public enum Type { TypeDocumentManager, TypeDocument, TypeElement, TypeAttribute, TypeNls, TypeNlsText, TypeMetaData, TypeMetaDataItem }
    }

    public struct IDocumentChangeSourceAttribute
    {
        public GCHandle Handle;
    }

    public struct IDocumentChangeSourceElement
    {
        public GCHandle Handle;
    }

    public struct IDocumentChangeSourceMetaData
    {
        public GCHandle Handle;
    }

    public struct IDocumentChangeSourceMetaDataItem
    {
        public GCHandle Handle;
    }

    public struct IDocumentChangeSourceNlsText
    {
        public GCHandle Handle;
    }

    public struct IDocumentComment
    {
        public GCHandle Handle;
    }

    public struct IDocumentDescription
    {
        public GCHandle Handle;
    }

    public struct IElementDescription
    {
        public GCHandle Handle;
        public enum InsertCategory { INSERTCATEGORY_DEFAULT, INSERTCATEGORY_TRANSPARENT, INSERTCATEGORY_ABSTRACT, INSERTCATEGORY_NOTINSERTABLE }
    }

    public struct IEnumTypeDescription
    {
        public GCHandle Handle;
        public enum EnumType { NameType, IndexType }
    }

    public struct IEnumTypeValueDescription
    {
        public GCHandle Handle;
    }

    public struct IError
    {
        public GCHandle Handle;
        /// <summary>
        /// Error is 0, so a default ErrorCategory reads as Error.
        /// </summary>
        public enum ErrorCategory { Error, RuntimeError, Warning, Info, Debug }
    }

    public struct IGlobalDescription
    {
        public GCHandle Handle;
    }

    public struct IHeader
    {
        public GCHandle Handle;
    }

    public struct IMetaData
    {
        public GCHandle Handle;
    }

    public struct IMetaDataItem
    {
        public GCHandle Handle;
    }

    public struct INamedDefaultElementDescription
    {
        public GCHandle Handle;
    }

    public struct INls
    {
        public GCHandle Handle;
    }

    public struct INlsText
    {
        public GCHandle Handle;
    }

    public struct INlsTextError
    {
        public GCHandle Handle;
    }

    public struct IRecordingSet
    {
        public GCHandle Handle;
    }

    public struct ISetDescription
    {
        public GCHandle Handle;
    }

    public struct IValidation
    {
        public GCHandle Handle;
        /// <summary>
        /// OkState is 0 and NoState is last, so a default ValidationState is OkState, not NoState.
        /// </summary>
        public enum ValidationState { OkState, WarningState, ErrorState, NoState }
    }

    public struct IValidationInfo
    {
        public GCHandle Handle;
    }

    public struct IVersion
    {
        public GCHandle Handle;
    }

    public struct Id
    {
        public GCHandle Handle;
    }

    /// <summary>
    /// The calls run in order: New gives raw unmanaged memory, Construct stores a handle in it,
    /// Destroy frees that handle and Delete frees the memory. GCHandle.Alloc makes a Normal handle,
    /// which keeps the part alive until Destroy.
    /// </summary>
    public struct IDocumentPart
    {
        /// <summary>
        /// Read and written as a raw IntPtr through *(IntPtr*)self; zero means that no part is
        /// held.
        /// </summary>
        public GCHandle Handle;

        /// <summary>Allocates the memory of one part struct.</summary>
        public static unsafe IDocumentPart* New() { return (IDocumentPart*)Marshal.AllocHGlobal(sizeof(IDocumentPart)); }

        /// <summary>Fills self with a handle to a deep clone of the part behind src.</summary>
        public static unsafe IDocumentPart* Construct(IDocumentPart* self, IDocumentPart* src)
        {
            // src is resolved through Native.Target. When that gives null, a new CfgDocumentPart
            // is held instead, so self always ends with a live handle.
            var source = Native.Target<CfgDocumentPart>(src);
            *(IntPtr*)self = GCHandle.ToIntPtr(GCHandle.Alloc(source == null ? new CfgDocumentPart() : source.Clone()));
            // Returning self lets the call wrap New, as in Construct(New(), src).
            return self;
        }

        /// <summary>Frees the handle held by the part.</summary>
        public static unsafe void Destroy(IDocumentPart* self)
        {
            // Construct must run before Destroy on memory from New, because AllocHGlobal does not
            // zero memory and any non-zero value here is taken as a handle. Resetting to zero
            // after Free makes a second Destroy do nothing.
            if (*(IntPtr*)self != IntPtr.Zero)
            {
                // Freeing lets the part be collected once nothing else refers to it. Delete must
                // still free the struct's own memory.
                GCHandle.FromIntPtr(*(IntPtr*)self).Free();
                *(IntPtr*)self = IntPtr.Zero;
            }
        }

        /// <summary>Frees the memory of one part struct.</summary>
        public static unsafe void Delete(void* p) { Marshal.FreeHGlobal((IntPtr)p); }
    }

    // Handles and blocks of the decompiled 32-bit collection classes (compile only).
    public struct AttributeDescriptionBlock { public IntPtr Block; }
    /// <summary>
    /// Each of these structs carries one IntPtr named Block and is pointer-sized. Nothing in them
    /// reads or writes Block.
    /// </summary>
    public struct AttributeDescriptionHandle { public IntPtr Block; }
    public struct BaseElementBlock { public IntPtr Block; }
    public struct BaseElementHandle { public IntPtr Block; }
    public struct ChildDescriptionHandle { public IntPtr Block; }
    public struct DocumentBlock { public IntPtr Block; }
    public struct DocumentDescriptionBlock { public IntPtr Block; }
    public struct DocumentDescriptionHandle { public IntPtr Block; }
    public struct DocumentListHandle { public IntPtr Block; }
    public struct ElementBlock { public IntPtr Block; }
    public struct ElementHandle { public IntPtr Block; }
    public struct ElementHandle2 { public IntPtr Block; }
    public struct EnumTypeBlock { public IntPtr Block; }
    public struct EnumTypeHandle { public IntPtr Block; }
    public struct MetaDataBlock { public IntPtr Block; }
    public struct MetaDataHandle { public IntPtr Block; }
    public struct NativeInterfaceClass { public IntPtr Block; }
    public struct NativeRefCountedBlock { public IntPtr Block; }
    public struct NativeValidationBlock { public IntPtr Block; }
    public struct NativeValidationInfoClass { public IntPtr Block; }
    public struct NlsTextErrorBlock { public IntPtr Block; }
    public struct NlsTextErrorListHandle { public IntPtr Block; }
    public struct ValidationContainerPtr { public IntPtr Block; }
    public struct AppendableDescriptionRefCounted { public IntPtr Block; }
    public struct ElementRefCounted { public IntPtr Block; }
    public struct DocumentChangeRefCounted { public IntPtr Block; }
    public struct DocumentCommentRefCounted { public IntPtr Block; }
    public struct StringListRefCounted { public IntPtr Block; }
    public struct ChildDescriptionRefCounted { public IntPtr Block; }
    public struct AppendableDescriptionHandle { public IntPtr Block; }
    public struct StringListHandle { public IntPtr Block; }
    public struct DocumentCommentHandle { public IntPtr Block; }
    public struct DocumentChangeHandle { public IntPtr Block; }
    public struct attr_types_collection { public IntPtr Block; }
    public struct attr_types_collection_named { public IntPtr Block; }
    public struct attr_types_com_object { public IntPtr Block; }
    public struct attr_types_named_com_object { public IntPtr Block; }
    public struct default_element_values_collection { public IntPtr Block; }
    public struct default_element_values_com_object { public IntPtr Block; }
}
