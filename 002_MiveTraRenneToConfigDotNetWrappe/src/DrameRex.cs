using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    //------------------------------------------------------------------------------
    internal class AppendableElementDescription : IAppendableElementDescription, IDisposable
    {
        /// <summary>
        /// Stored exactly as passed, with no null check. Nothing in this class frees or clears it,
        /// not even Dispose, so the native object must stay alive for as long as anything uses the
        /// pointer returned by GetAppendableElementDescriptionRef.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IAppendableElementDescription* _appendableElementDescriptionRef;
        /// <summary>
        /// Holds whatever SetContainer last stored. It is null after construction and again after
        /// Dispose(true).
        /// </summary>
        private object _container;

        //------------------------------------------------------------------------------
        private AppendableElementDescription() { }

        unsafe public AppendableElementDescription(MiveTra.RenneTo.Config.Library.IAppendableElementDescription* appendableElementDescriptionRef)
        {
            _appendableElementDescriptionRef = appendableElementDescriptionRef;
            // Only SetContainer gives this a value.
            _container = null;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {
            _container = null;

            return;
        }
        //------------------------------------------------------------------------------
        unsafe public MiveTra.RenneTo.Config.Library.IAppendableElementDescription* GetAppendableElementDescriptionRef()
        {
            // Returns the pointer given at construction, unchanged, even after Dispose. It may be
            // null if null was passed in.
            return _appendableElementDescriptionRef;
        }
        //------------------------------------------------------------------------------
        public void SetContainer(object container)
        {
            // Replaces any earlier container, and passing null clears it. Disposal is not checked,
            // so a call after Dispose stores a reference again.
            _container = container;

            return;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            // Managed references are released only on an explicit Dispose. On the false path other
            // managed objects may already have been collected, so they must not be touched there.
            if (fromSourceCode == true)
            {
                // Dropping the reference lets the container be collected even while this wrapper
                // stays reachable. The native pointer is left as it is.
                _container = null;
            }
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            // Runs after Dispose(true) so that a finalizer declared by a derived class does not
            // repeat the cleanup. The class is not sealed, so that case can arise.
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class ElementDescription : IElementDescription, IDisposable
    {
        /// <summary>
        /// Pointer fields require an unsafe context, so this assembly must be built with unsafe
        /// code enabled. The pointer is kept as passed and outlives Dispose.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IElementDescription* _elementDescriptionRef;

        //------------------------------------------------------------------------------
        private ElementDescription() { }

        unsafe public ElementDescription(MiveTra.RenneTo.Config.Library.IElementDescription* elementDescriptionRef)
        {
            _elementDescriptionRef = elementDescriptionRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        unsafe public MiveTra.RenneTo.Config.Library.IElementDescription* GetElementDescriptionRef()
        {
            // Returns the stored pointer unchanged, with no check that it is non-null or that this
            // wrapper is still undisposed.
            return _elementDescriptionRef;
        }
        //------------------------------------------------------------------------------
        private InsertCategoryEnum unmanagedInsertCategoryToManagedInsertCategory(MiveTra.RenneTo.Config.Library.IElementDescription.InsertCategory insertCategory)
        {
            // An unknown insert category falls back to Default, which is indistinguishable from
            // INSERTCATEGORY_DEFAULT. A new native category therefore behaves as the default until
            // a case is added here.
            switch (insertCategory)
            {
                case MiveTra.RenneTo.Config.Library.IElementDescription.InsertCategory.INSERTCATEGORY_DEFAULT:
                    return InsertCategoryEnum.Default;
                case MiveTra.RenneTo.Config.Library.IElementDescription.InsertCategory.INSERTCATEGORY_TRANSPARENT:
                    return InsertCategoryEnum.Transparent;
                case MiveTra.RenneTo.Config.Library.IElementDescription.InsertCategory.INSERTCATEGORY_ABSTRACT:
                    return InsertCategoryEnum.Abstract;
                case MiveTra.RenneTo.Config.Library.IElementDescription.InsertCategory.INSERTCATEGORY_NOTINSERTABLE:
                    return InsertCategoryEnum.NotInsertable;
                default:
                    return InsertCategoryEnum.Default;
            }
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            // No managed references are held, so there is nothing to release on either path.
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class NamedDefaultElementDescription : INamedDefaultElementDescription, IDisposable
    {
        /// <summary>
        /// Stored as given. There is no accessor, and Dispose leaves it untouched.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.INamedDefaultElementDescription* _namedDefaultElementDescriptionRef;

        //------------------------------------------------------------------------------
        private NamedDefaultElementDescription() { }

        unsafe public NamedDefaultElementDescription(MiveTra.RenneTo.Config.Library.INamedDefaultElementDescription* namedDefaultElementDescriptionRef)
        {
            _namedDefaultElementDescriptionRef = namedDefaultElementDescriptionRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class Attribute : IAttribute, IDisposable
    {
        /// <summary>
        /// Kept as passed. Dispose leaves it untouched, so the wrapper never controls the native
        /// attribute's lifetime.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IAttribute* _attributeRef;

        //------------------------------------------------------------------------------
        private Attribute() { }

        unsafe public Attribute(MiveTra.RenneTo.Config.Library.IAttribute* attributeRef)
        {
            _attributeRef = attributeRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        unsafe public MiveTra.RenneTo.Config.Library.IAttribute* GetAttributeRef()
        {
            // Returns the raw pointer held since construction, including after Dispose.
            return _attributeRef;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class Element : IElement, IDisposable
    {
        /// <summary>
        /// Element has no private parameterless constructor, but declaring the pointer constructor
        /// already stops C# from generating a default one, so every instance still starts from a
        /// pointer.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IElement* _elementRef;

        //------------------------------------------------------------------------------
        unsafe public Element(MiveTra.RenneTo.Config.Library.IElement* elementRef)
        {
            _elementRef = elementRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        unsafe public MiveTra.RenneTo.Config.Library.IElement* GetElementRef()
        {
            // Returns the stored pointer as is, with no null or disposal check.
            return _elementRef;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class AttributeDescription : IAttributeDescription, IDisposable
    {
        /// <summary>
        /// Kept as passed. No member of this class releases or resets it.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IAttributeDescription* _attributeDescriptionRef;

        //------------------------------------------------------------------------------
        private AttributeDescription() { }

        unsafe public AttributeDescription(MiveTra.RenneTo.Config.Library.IAttributeDescription* attributeDescriptionRef)
        {
            _attributeDescriptionRef = attributeDescriptionRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        private AttributeTypeEnum unmanagedAttributTypeToManagedAttributeType(MiveTra.RenneTo.Config.Library.IAttributeDescription.AttributeType attributeType)
        {
            // Only REQUIRED and OPTIONAL have managed counterparts. Every other code becomes
            // Undefined instead of being forced into one of the two.
            switch (attributeType)
            {
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.AttributeType.ATTRIBUTETYPE_REQUIRED:
                    return AttributeTypeEnum.Required;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.AttributeType.ATTRIBUTETYPE_OPTIONAL:
                    return AttributeTypeEnum.Optional;
                default:
                    return AttributeTypeEnum.Undefined;
            }
        }
        //------------------------------------------------------------------------------
        private PermissionTypeEnum unmanagedPermissionTypeToManagedPermissionType(MiveTra.RenneTo.Config.Library.IAttributeDescription.PermissionType permissionType)
        {
            // Every permission code other than PERMISSIONTYPE_READ maps to ReadWrite, including
            // any code the native enum gains later. An unrecognized code is therefore reported as
            // the wider permission, never as Read.
            switch (permissionType)
            {
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.PermissionType.PERMISSIONTYPE_READ:
                    return PermissionTypeEnum.Read;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.PermissionType.PERMISSIONTYPE_READWRITE:
                    return PermissionTypeEnum.ReadWrite;
                default:
                    return PermissionTypeEnum.ReadWrite;
            }
        }
        //------------------------------------------------------------------------------
        private PresentationTypeEnum unmanagedPresentationTypeToManagedPresentationType(MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType presentationType)
        {
            // Codes other than DEFAULT, INVISIBLE and READONLY become Undefined, unlike the insert
            // category mapping, which falls back to its default member.
            switch (presentationType)
            {
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType.PRESENTATIONTYPE_DEFAULT:
                    return PresentationTypeEnum.Default;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType.PRESENTATIONTYPE_INVISIBLE:
                    return PresentationTypeEnum.Invisible;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType.PRESENTATIONTYPE_READONLY:
                    return PresentationTypeEnum.ReadOnly;
                default:
                    return PresentationTypeEnum.Undefined;
            }
        }
        //------------------------------------------------------------------------------
        private ValidationTypeEnum unmanagedValidationTypeToManagedValidationType(MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType validationType)
        {
            // A code not listed here yields None, the same as VALIDATIONTYPE_NONE, so callers
            // cannot tell "no validation" from an unknown validation kind. A new native validation
            // kind needs its own case before it reaches managed code.
            switch (validationType)
            {
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_NONE:
                    return ValidationTypeEnum.None;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_REGEXP:
                    return ValidationTypeEnum.Regexp;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_FORMULA:
                    return ValidationTypeEnum.Formula;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_MINMAX:
                    return ValidationTypeEnum.Minmax;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_STARTANDOFFSET:
                    return ValidationTypeEnum.StartAndOffset;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_SPRINTFFORMAT:
                    return ValidationTypeEnum.SprintfFormat;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType.VALIDATIONTYPE_XPATHLINKVALUE:
                    return ValidationTypeEnum.XPathLinkValue;
                default:
                    return ValidationTypeEnum.None;
            }
        }
        //------------------------------------------------------------------------------
        private ValueTypeEnum unmanagedValueTypeToManagedValueType(MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType valueType)
        {
            // Each native value type maps one to one, and any code not listed falls back to
            // NotDefinedValue, the same result as VALUETYPE_NOTDEFINED.
            // VALUETYPE_ENUM_LIST_MODIIFABLE is spelled as the native enum declares it, so the
            // case label must keep that spelling to compile.
            switch (valueType)
            {
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_NOTDEFINED:
                    return ValueTypeEnum.NotDefinedValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_LONG:
                    return ValueTypeEnum.LongValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_STRING:
                    return ValueTypeEnum.StringValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_BOOL:
                    return ValueTypeEnum.BoolValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_DOUBLE:
                    return ValueTypeEnum.DoubleValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_ENUM:
                    return ValueTypeEnum.EnumValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_ENUM_LIST:
                    return ValueTypeEnum.EnumListValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_ENUM_MODIFIABLE:
                    return ValueTypeEnum.EnumModifiableValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_ENUM_LIST_MODIIFABLE:
                    return ValueTypeEnum.EnumListModifiableValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_NLS:
                    return ValueTypeEnum.NlsValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_INDEX:
                    return ValueTypeEnum.IndexValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_BASE_INDEX:
                    return ValueTypeEnum.BaseIndexValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_GENERATED:
                    return ValueTypeEnum.GeneratedValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_FILE:
                    return ValueTypeEnum.FileValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_LINK:
                    return ValueTypeEnum.LinkValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_DLL:
                    return ValueTypeEnum.DllValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_FORMULA:
                    return ValueTypeEnum.FormulaValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_AUTO_INDEX:
                    return ValueTypeEnum.AutoIndexValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_DATE:
                    return ValueTypeEnum.DateValue;
                case MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType.VALUETYPE_SET:
                    return ValueTypeEnum.SetValue;
                default:
                    return ValueTypeEnum.NotDefinedValue;
            }
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            // No managed state to release. The native pointer stays as it was.
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class ValidationInfo : IValidationInfo, IDisposable
    {
        unsafe private MiveTra.RenneTo.Config.Library.IValidationInfo* _validationInfoRef;

        //------------------------------------------------------------------------------
        unsafe public ValidationInfo(MiveTra.RenneTo.Config.Library.IValidationInfo* validationInfoRef)
        {
            // Stored as given, with no null check. Dispose neither frees nor clears it.
            _validationInfoRef = validationInfoRef;
            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            // The cleanup in finalizing runs only for an explicit Dispose, never on the false
            // path, matching the rule used by AppendableElementDescription.
            if (fromSourceCode == true)
            {
                this.finalizing();
            }
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class DocumentChange : IDocumentChange, IDisposable
    {
        /// <summary>
        /// Kept as passed. Dispose does not release or reset it.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IDocumentChange* _documentChangeRef;

        //------------------------------------------------------------------------------
        private DocumentChange() { }

        unsafe public DocumentChange(MiveTra.RenneTo.Config.Library.IDocumentChange* documentChangeRef)
        {
            _documentChangeRef = documentChangeRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        private DocumentChangeType unmanagedDocumentChangeTypeToDocumentChangeType(MiveTra.RenneTo.Config.Library.IDocumentChange.Type documentChangedType)
        {
            // An unlisted change type is reported as TypeDocumentManager, so a new native change
            // kind would appear as a manager-level change until it gets its own case.
            switch (documentChangedType)
            {
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeDocumentManager:
                    return DocumentChangeType.TypeDocumentManager;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeDocument:
                    return DocumentChangeType.TypeDocument;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeElement:
                    return DocumentChangeType.TypeElement;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeAttribute:
                    return DocumentChangeType.TypeAttribute;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeNls:
                    return DocumentChangeType.TypeNls;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeNlsText:
                    return DocumentChangeType.TypeNlsText;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeMetaData:
                    return DocumentChangeType.TypeMetaData;
                case MiveTra.RenneTo.Config.Library.IDocumentChange.Type.TypeMetaDataItem:
                    return DocumentChangeType.TypeMetaDataItem;
                default:
                    return DocumentChangeType.TypeDocumentManager;
            }
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class BaseElementDescription : IBaseElementDescription, IDisposable
    {
        /// <summary>
        /// Stored as given, and this class exposes no accessor for it.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IBaseElementDescription* _baseElementDescriptionRef;

        //------------------------------------------------------------------------------
        private BaseElementDescription() { }

        unsafe public BaseElementDescription(MiveTra.RenneTo.Config.Library.IBaseElementDescription* baseElementDescriptionRef)
        {
            _baseElementDescriptionRef = baseElementDescriptionRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class ChildElementDescription : IChildElementDescription, IDisposable
    {
        /// <summary>
        /// MaxOccursUnbounded below returns 0xffffffff, the largest UInt32 (4294967295), so every
        /// real occurrence count is smaller than it. Callers have to compare against this value,
        /// not test for zero or a negative number, which a UInt32 cannot hold.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IChildElementDescription* _childElementDescriptionRef;

        //------------------------------------------------------------------------------
        private ChildElementDescription() { }

        unsafe public ChildElementDescription(MiveTra.RenneTo.Config.Library.IChildElementDescription* childElementDescriptionRef)
        {
            _childElementDescriptionRef = childElementDescriptionRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        public virtual UInt32 MaxOccursUnbounded { get { return 0xffffffff; } }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    internal class DefaultElementDescription : IDefaultElementDescription, IDisposable
    {
        /// <summary>
        /// Stored as given, and this class exposes no accessor for it.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IDefaultElementDescription* _defaultElementDescriptionRef;

        //------------------------------------------------------------------------------
        private DefaultElementDescription() { }

        unsafe public DefaultElementDescription(MiveTra.RenneTo.Config.Library.IDefaultElementDescription* defaultElementDescriptionRef)
        {
            _defaultElementDescriptionRef = defaultElementDescriptionRef;

            return;
        }
        //------------------------------------------------------------------------------
        private void finalizing()
        {

            return;
        }
        //------------------------------------------------------------------------------
        protected virtual void Dispose(bool fromSourceCode)
        {
            return;
        }
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }
    }
}
