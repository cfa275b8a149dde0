/*
 * Wraps the configuration library's element, attribute and description interfaces for managed
 * callers. Each class keeps the raw library pointer it was built with. On every property read it
 * resolves that pointer with Native.Target into an engine object (CfgElement, CfgAttribute,
 * CfgElementDescription and so on) and reads from that object. Results go back out through the
 * Wrap helpers. Interface arguments pass through Wrap the other way, turning back into engine
 * objects before they reach CfgManager. Element and Attribute send their edits through the owning
 * CfgManager, while the description classes only read. Private switch methods turn native enum
 * codes into managed enums, with a fallback for codes they do not list. Dispose never touches the
 * pointer, so the native objects must outlive every wrapper around them.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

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

        /// <summary>
        /// The only public way to build this wrapper, since the parameterless constructor is
        /// private. A null pointer is not rejected here and is only handed on when D is read.
        /// </summary>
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
            // Drops the container reference and leaves the native pointer as it is, like the
            // explicit Dispose path.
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
        private CfgAppendable D
        {
            // Resolves the stored pointer into the engine's CfgAppendable on every read. Nothing
            // is cached, so each property below makes its own Native.Target call.
            get { unsafe { return Native.Target<CfgAppendable>(_appendableElementDescriptionRef); } }
        }

        public IElementDescription ElementDescription
        {
            // Reads the engine object's Element and gives it to Wrap.ElementDescription, so the
            // caller gets an interface wrapper rather than the engine object.
            get { return Wrap.ElementDescription(D.Element); }
        }

        public INamedDefaultElementDescription NamedDefaultElementDescription
        {
            // Same pattern as ElementDescription, here with the engine object's NamedDefault
            // member.
            get { return Wrap.NamedDefaultElementDescription(D.NamedDefault); }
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

        /// <summary>
        /// Takes the pointer without checks. It is first used when a property reads D.
        /// </summary>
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
                // Each listed native code has a managed member of the same name. Only unlisted
                // codes reach the fallback below.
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
        private CfgElementDescription D
        {
            // Every property below resolves the pointer again, so two reads of D are two separate
            // Native.Target calls.
            get { unsafe { return Native.Target<CfgElementDescription>(_elementDescriptionRef); } }
        }

        public string Name
        {
            get { return D.Name; }
        }

        public System.Collections.Generic.IEnumerable<string> Submodels
        {
            // The engine's submodel names are copied into a new List, so the caller gets a
            // snapshot. Changing the returned list does not change the description, and later
            // engine changes do not show in it.
            get { return new System.Collections.Generic.List<string>(D.Submodels); }
        }

        public InsertCategoryEnum InsertCategory
        {
            // D.InsertCategory reaches the switch without a cast, so it is already of the native
            // InsertCategory type. Unlisted codes fall back to Default there.
            get { return unmanagedInsertCategoryToManagedInsertCategory(D.InsertCategory); }
        }

        public string DescriptionId
        {
            get { return D.DescriptionId; }
        }

        public string ResolvedDescriptionId
        {
            get { return D.ResolvedDescriptionId; }
        }

        public string Comment
        {
            get { return D.Comment; }
        }

        public string LargeImage
        {
            get { return D.LargeImage; }
        }

        public string SmallImage
        {
            get { return D.SmallImage; }
        }

        public System.Collections.Generic.IEnumerable<IAttributeDescription> AttributeDescriptions
        {
            // Attribute descriptions are wrapped through the shared Wrap helper.
            // BaseElementDescriptions and SetDescriptions below build their wrappers in place
            // instead.
            get { return Wrap.List(D.Attributes, Wrap.AttributeDescription); }
        }

        public System.Collections.Generic.IEnumerable<IBaseElementDescription> BaseElementDescriptions
        {
            // Native.P turns each engine base description back into a library pointer, and a new
            // BaseElementDescription is built around it, so each read of this property creates
            // fresh wrapper objects. The unsafe block is needed because the lambda handles a
            // pointer type.
            get { unsafe { return Wrap.List(D.Bases, b => (IBaseElementDescription)new BaseElementDescription(Native.P<MiveTra.RenneTo.Config.Library.IBaseElementDescription>(b))); } }
        }

        public bool IsDerivedFrom(string @base)
        {
            // The engine description does the whole check. The base name is passed through
            // unchanged.
            return D.IsDerivedFrom(@base);
        }

        public System.Collections.Generic.IEnumerable<IChildElementDescription> ChildElementDescriptions
        {
            // Child descriptions go through Wrap.ChildElementDescription. Their MinOccurs and
            // MaxOccurs come from the engine as shown in ChildElementDescription.
            get { return Wrap.List(D.Children, Wrap.ChildElementDescription); }
        }

        public System.Collections.Generic.IEnumerable<ISetDescription> SetDescriptions
        {
            // Same pattern as BaseElementDescriptions: each engine set goes through Native.P to a
            // library pointer and into a new SetDescription on every read.
            get { unsafe { return Wrap.List(D.Sets, s => (ISetDescription)new SetDescription(Native.P<MiveTra.RenneTo.Config.Library.ISetDescription>(s))); } }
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
        private CfgNamedDefaultElementDescription D
        {
            // Resolved on each read, like the D properties of the other wrappers. This class has
            // no accessor that hands the pointer back.
            get { unsafe { return Native.Target<CfgNamedDefaultElementDescription>(_namedDefaultElementDescriptionRef); } }
        }

        public string Name
        {
            get { return D.Name; }
        }

        public System.Collections.Generic.IEnumerable<IDefaultElementValueDescription> DefaultElementValueDescriptions
        {
            // Values and Defaults are separate engine collections. Defaults holds default element
            // descriptions, which carry their own Defaults, as DefaultElementDescription shows.
            get { return Wrap.List(D.Values, Wrap.DefaultElementValueDescription); }
        }

        public System.Collections.Generic.IEnumerable<IDefaultElementDescription> DefaultElementDescriptions
        {
            get { return Wrap.List(D.Defaults, Wrap.DefaultElementDescription); }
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

        /// <summary>
        /// Stores the pointer unchecked. The typed attribute classes reach the engine attribute
        /// through A below.
        /// </summary>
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
        /// <summary>The engine attribute behind this wrapper (shared by the typed attribute classes).</summary>
        internal CfgAttribute A
        {
            get { unsafe { return Native.Target<CfgAttribute>(_attributeRef); } }
        }

        /// <summary>Sets the raw value through the manager, so the edit enters undo, log and recording.</summary>
        internal void SetRaw(string raw)
        {
            // A is read once into a local, so the manager, the owner, the attribute and its name
            // all come from one resolved object instead of four Native.Target calls.
            var a = A;
            // Passes both the owner and this attribute. Element.SetAttributeRawValue passes null
            // in the attribute's place, so there only the name identifies the target.
            a.Mgr.SetAttribute(a.Owner, a, a.Name, raw);
        }

        public ValidationState ValidationState
        {
            // Uses the same DotNetHelper conversion as Element.ValidationState, so attributes and
            // elements report validation states the same way.
            get { return DotNetHelper.ConvertValidationState(A.State); }
        }

        public System.Collections.Generic.IEnumerable<IValidationInfo> ValidationInfo
        {
            // Each engine validation info is wrapped through Wrap.ValidationInfo. The texts and
            // filling words are read later through ValidationInfo's own resolved object.
            get { return Wrap.List(A.Infos, Wrap.ValidationInfo); }
        }

        public string Name
        {
            get { return A.Name; }
        }

        public string ResolvedValueAsString
        {
            // Resolved and raw values are separate engine fields, and only the raw one can be
            // written through this wrapper.
            get { return A.Resolved; }
        }

        public string RawValueAsString
        {
            get { return A.Raw; }
            // A null assignment becomes an empty string before SetRaw, so assigning null does not
            // reach the manager as null. Clear is the member that passes null.
            set { SetRaw(value ?? string.Empty); }
        }

        public IElement OwnerElement
        {
            // The owner is the same engine object that SetRaw passes to the manager, wrapped for
            // the caller.
            get { return Wrap.Element(A.Owner); }
        }

        public IAttributeDescription AttributeDescription
        {
            get { return Wrap.AttributeDescription(A.Description); }
        }

        public string CreateAbsoluteXPath()
        {
            // CfgXPath builds the path from the engine attribute.
            // Element.CreateRelativeXPath(IAttribute) builds a relative form by appending "/@" and
            // the name to the owner's path.
            return CfgXPath.Absolute(A);
        }

        public void Clear()
        {
            // Passes null, not an empty string, to the manager. Element.Attributes and
            // Element.GetAttribute skip any attribute whose Raw is null, so an attribute left with
            // a null Raw by this call drops out of both.
            SetRaw(null);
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
        private CfgElement E
        {
            // Every member re-resolves the pointer. AddMetaData and RemoveMetaData copy it into a
            // local because the same element must be used inside their lambdas.
            get { unsafe { return Native.Target<CfgElement>(_elementRef); } }
        }

        private CfgManager M
        {
            // The manager is reached through the element itself, so every edit below goes to the
            // manager that owns this element.
            get { return E.Mgr; }
        }

        public ValidationState ValidationState
        {
            // Converted with the same helper as Attribute.ValidationState.
            get { return DotNetHelper.ConvertValidationState(E.State); }
        }

        public System.Collections.Generic.IEnumerable<IValidationInfo> ValidationInfo
        {
            get { return Wrap.List(E.Infos, Wrap.ValidationInfo); }
        }

        public string Name
        {
            get { return E.Name; }
        }

        public System.Collections.Generic.IEnumerable<IAttribute> Attributes
        {
            // Attributes with a null Raw are left out, so the list shows only attributes that
            // carry a value. An attribute whose raw value is an empty string is still listed.
            get { return Wrap.List(E.Attributes.Where(a => a.Raw != null), Wrap.Attribute); }
        }

        public IAttribute GetAttribute(string attributeName)
        {
            // FindAttribute may return null. Both that case and a null Raw give null, so a known
            // attribute without a raw value looks absent, the same rule Attributes applies.
            var a = E.FindAttribute(attributeName);
            return a == null || a.Raw == null ? null : Wrap.Attribute(a);
        }

        public IAttribute SetAttributeRawValue(string attributeName, string attributeRawValue)
        {
            // Null becomes an empty string, as in Attribute.RawValueAsString. Null goes in the
            // attribute's place, so only the name picks the attribute. The engine attribute the
            // manager returns is wrapped for the caller.
            return Wrap.Attribute(M.SetAttribute(E, null, attributeName, attributeRawValue ?? string.Empty));
        }

        public IDocument Document
        {
            get { return Wrap.Document(E.Document); }
        }

        public IElement ParentElement
        {
            get { return Wrap.Element(E.Parent); }
        }

        public System.Collections.Generic.IEnumerable<IElement> ChildElements
        {
            get { return Wrap.List(E.Children, Wrap.Element); }
        }

        public IElement PreviousSiblingElement
        {
            get
            {
                // E.Siblings is read once and E's position is looked up in it. Index 0 (first
                // sibling) and -1 (not found) both give null. Example: with siblings [a, b, c] and
                // E = b, the index is 1 and a is returned.
                var siblings = E.Siblings;
                int index = siblings.IndexOf(E);
                return index > 0 ? Wrap.Element(siblings[index - 1]) : null;
            }
        }

        public IElement NextSiblingElement
        {
            get
            {
                // Looks up E's index in a single read of the sibling list, as
                // PreviousSiblingElement does.
                var siblings = E.Siblings;
                int index = siblings.IndexOf(E);
                // The index >= 0 test matters: without it, a not-found result of -1 would pass
                // index + 1 < Count and return the first sibling. Example: with [a, b, c] and E =
                // c, the index is 2, 3 < 3 fails, and the result is null.
                return index >= 0 && index + 1 < siblings.Count ? Wrap.Element(siblings[index + 1]) : null;
            }
        }

        public IElement SelectElement(string xpath)
        {
            // CfgXPath.Select evaluates the path with this element as context inside its document
            // and can yield elements and attributes together. OfType keeps the elements, and
            // FirstOrDefault takes the first in selection order, or null when no element matched.
            return Wrap.Element(CfgXPath.Select(M, E.Document, E, xpath).OfType<CfgElement>().FirstOrDefault());
        }

        public System.Collections.Generic.IEnumerable<IElement> SelectElements(string xpath)
        {
            // Same selection as SelectElement but keeps every element. Any attributes in the
            // result are dropped.
            return Wrap.List(CfgXPath.Select(M, E.Document, E, xpath).OfType<CfgElement>(), Wrap.Element);
        }

        public IAttribute SelectAttribute(string xpath)
        {
            // Same selection, keeping only attributes. FirstOrDefault gives null when none
            // matched.
            return Wrap.Attribute(CfgXPath.Select(M, E.Document, E, xpath).OfType<CfgAttribute>().FirstOrDefault());
        }

        public System.Collections.Generic.IEnumerable<IAttribute> SelectAttributes(string xpath)
        {
            // Keeps every attribute in the selection, in selection order.
            return Wrap.List(CfgXPath.Select(M, E.Document, E, xpath).OfType<CfgAttribute>(), Wrap.Attribute);
        }

        public System.Collections.Generic.IEnumerable<IAttribute> SelectPossibleAttributes(string xpath)
        {
            // Uses SelectPossible instead of Select. Its result goes to Wrap.Attribute with no
            // type filter, unlike the four Select methods above.
            return Wrap.List(CfgXPath.SelectPossible(M, E.Document, E, xpath), Wrap.Attribute);
        }

        public IElementDescription ElementDescription
        {
            get { return Wrap.ElementDescription(E.Description); }
        }

        public System.Collections.Generic.IEnumerable<IMetaData> MetaDatas
        {
            get { return Wrap.List(E.MetaDatas, Wrap.MetaData); }
        }

        public bool CommentedOut
        {
            get { return E.CommentedOut; }
            // Reads come straight from E, but writes go through the manager rather than setting
            // the flag on E directly.
            set { M.SetCommentedOut(E, value); }
        }

        public string CreateAbsoluteXPath()
        {
            // Built by CfgXPath from the current engine element. HasDocumentChanges and
            // DocumentChanges match change records against this same path.
            return CfgXPath.Absolute(E);
        }

        public string CreateRelativeXPath(IAttribute attribute)
        {
            // The attribute is unwrapped to its engine object. The path runs from this element to
            // the attribute's owner, then "/@" and the name are appended. Example: if the path to
            // the owner is "child", an attribute named "id" gives "child/@id".
            var a = Wrap.Attribute(attribute);
            return CfgXPath.Relative(E, a.Owner) + "/@" + a.Name;
        }

        public string CreateRelativeXPath(IElement element)
        {
            // Uses the same path builder with the target element unwrapped and no attribute
            // suffix.
            return CfgXPath.Relative(E, Wrap.Element(element));
        }

        public System.Collections.Generic.IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions(bool resolveAbstractElements)
        {
            // The last argument to Appendables is false here and true in the WithMinMaxCheck
            // variants. That flag is the only difference between the two families.
            return Wrap.List(M.Appendables(E.Document, E, resolveAbstractElements, false), Wrap.Appendable);
        }

        public System.Collections.Generic.IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions()
        {
            // The parameterless overload passes true, so abstract elements are resolved unless the
            // caller says otherwise.
            return GetAppendableElementDescriptions(true);
        }

        public System.Collections.Generic.IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck(bool resolveAbstractElements)
        {
            // Same call as GetAppendableElementDescriptions except that the final flag is true.
            return Wrap.List(M.Appendables(E.Document, E, resolveAbstractElements, true), Wrap.Appendable);
        }

        public System.Collections.Generic.IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck()
        {
            // Also resolves abstract elements by default.
            return GetAppendableElementDescriptionsWithMinMaxCheck(true);
        }

        public System.Collections.Generic.IEnumerable<IElementDescription> GetDerivedElementDescriptions()
        {
            var description = E.Description;
            // An element without a description gives an empty sequence instead of calling Derived
            // on null.
            return Wrap.List(description == null ? Enumerable.Empty<CfgElementDescription>() : description.Derived(), Wrap.ElementDescription);
        }

        public IElement AddElement(IAppendableElementDescription appendableElementDescription, IElement previousSiblingElement)
        {
            // Passes the unwrapped previous sibling and false as the last argument. The
            // one-argument overload passes null and true, so calling this overload with a null
            // sibling is not the same request as calling the other one.
            return Wrap.Element(M.AddElement(E.Document, E, Wrap.Appendable(appendableElementDescription), Wrap.Element(previousSiblingElement), false));
        }

        public IElement AddElement(IAppendableElementDescription appendableElementDescription)
        {
            return Wrap.Element(M.AddElement(E.Document, E, Wrap.Appendable(appendableElementDescription), null, true));
        }

        public void RemoveElement(IElement element)
        {
            // The wrapper is unwrapped to its engine element before the ownership check.
            var child = Wrap.Element(element);
            // A null result, or a child whose Parent is not this element, is ignored without
            // error, so only direct children can be removed through this element.
            if (child != null && child.Parent == E)
            {
                M.RemoveElement(child);
            }
        }

        public IElement ReplaceElement(IElement childElement, IElement newChildElement)
        {
            // Unlike RemoveElement, no parent check is made here. Both arguments are unwrapped and
            // handed straight to the manager.
            return Wrap.Element(M.ReplaceElement(Wrap.Element(childElement), Wrap.Element(newChildElement)));
        }

        public IElement ReplaceElement(IElement childElement, IAppendableElementDescription appendableElementDescription, bool keepExistingChildElements)
        {
            // The replacement is built from the appendable description, and
            // keepExistingChildElements goes to the manager unchanged.
            return Wrap.Element(M.ReplaceElement(Wrap.Element(childElement), Wrap.Appendable(appendableElementDescription), keepExistingChildElements));
        }

        public IElement ReplaceAbstractElement(IElement abstractElement, IElementDescription newElementDescription)
        {
            // A pass-through: the abstract element and the new description are unwrapped and the
            // manager does the replacement.
            return Wrap.Element(M.ReplaceAbstractElement(Wrap.Element(abstractElement), Wrap.ElementDescription(newElementDescription)));
        }

        public void MoveElement(IElement moveElement, IElement newPreviousSiblingElement)
        {
            // This element is not passed, so the manager decides the new position from the moved
            // element and its new previous sibling alone.
            M.MoveElement(Wrap.Element(moveElement), Wrap.Element(newPreviousSiblingElement));
        }

        public IMetaData AddMetaData(string name, string origin)
        {
            // E is read once into e, so the new metadata's Owner, the EditMetaData call and the
            // lambda all refer to one engine element.
            var e = E;
            var metaData = new CfgMetaData { Mgr = M, Owner = e, Name = name, Origin = origin };
            // The add itself is passed as a callback, so the manager performs the change and not
            // this method.
            M.EditMetaData(e, metaData, null, () => e.MetaDatas.Add(metaData));
            // The returned wrapper is for the metadata object created above.
            return Wrap.MetaData(metaData);
        }

        public void RemoveMetaData(IMetaData metaData)
        {
            var e = E;
            var m = Wrap.MetaData(metaData);
            // Only metadata in this element's list is removed. A null or foreign item is ignored,
            // so EditMetaData is never asked to remove something that is not there.
            if (m != null && e.MetaDatas.Contains(m))
            {
                M.EditMetaData(e, m, null, () => e.MetaDatas.Remove(m));
            }
        }

        public System.Collections.Generic.IEnumerable<IElement> Paste(IDocumentPart documentPart, IElement previousSiblingElement)
        {
            // Returns the pasted elements as the manager reports them. The overload without a
            // previous sibling passes null in that position.
            return Wrap.List(M.Paste(E.Document, E, Wrap.DocumentPart(documentPart), Wrap.Element(previousSiblingElement)), Wrap.Element);
        }

        public System.Collections.Generic.IEnumerable<IElement> Paste(IDocumentPart documentPart)
        {
            return Wrap.List(M.Paste(E.Document, E, Wrap.DocumentPart(documentPart), null), Wrap.Element);
        }

        public System.Collections.Generic.IEnumerable<string> GetElementDescriptionNamesWithTooManyChildElements()
        {
            var description = E.Description;
            if (description == null)
            {
                // An element without a description gets a new empty list, never null.
                return new System.Collections.Generic.List<string>();
            }
            // A child description counts only if its MaxOccurs is not Unbounded. Active children
            // the manager matches to it are counted, and its name is reported when the count
            // exceeds MaxOccurs. Example: MaxOccurs 2 with three active matching children and one
            // commented out gives 3 > 2, so the name is returned. ToList makes the result a
            // snapshot.
            return description.Children
                .Where(cd => cd.MaxOccurs != CfgChildElementDescription.Unbounded && E.Children.Count(c => !c.CommentedOut && M.Matches(c, cd)) > cd.MaxOccurs)
                .Select(cd => cd.Name).ToList();
        }

        public System.Collections.Generic.IEnumerable<IElement> GetChildElementsForElementDescriptionName(string name)
        {
            // A child matches by local name or, when it has a description, by deriving from the
            // named description. A child without a description can match only by name.
            return Wrap.List(E.Children.Where(c => c.LocalName == name || (c.Description != null && c.Description.IsDerivedFrom(name))), Wrap.Element);
        }

        public bool HasDocumentChanges
        {
            // A change belongs to this element when its source's OrgXPath equals the element's
            // current absolute path, so the match is by path string and not by element identity.
            // The path is rebuilt for each change checked, and a null Document gives false.
            get { return E.Document != null && E.Document.Changes.Any(c => c.Source.OrgXPath == CfgXPath.Absolute(E)); }
        }

        public System.Collections.Generic.IEnumerable<IDocumentChange> DocumentChanges
        {
            get
            {
                // The path is built once, before the null check on Document. A null Document gives
                // an empty list.
                string path = CfgXPath.Absolute(E);
                return Wrap.List(E.Document == null ? Enumerable.Empty<CfgDocumentChange>() : E.Document.Changes.Where(c => c.Source.OrgXPath == path), Wrap.DocumentChange);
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
    internal class AttributeDescription : IAttributeDescription, IDisposable
    {
        /// <summary>
        /// Kept as passed. No member of this class releases or resets it.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IAttributeDescription* _attributeDescriptionRef;

        //------------------------------------------------------------------------------
        private AttributeDescription() { }

        /// <summary>
        /// Stores the pointer as given. Every property resolves it again through D.
        /// </summary>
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
        private CfgAttributeDescription D
        {
            // Resolved on each read. Several properties below read it more than once.
            get { unsafe { return Native.Target<CfgAttributeDescription>(_attributeDescriptionRef); } }
        }

        public string Name { get { return D.Name; } }

        /// <summary>
        /// DefaultValue and the other text properties read D.Text with a key equal to the
        /// property's name. Name, ResolvedDescriptionId and the typed values read dedicated members
        /// instead.
        /// </summary>
        public string DefaultValue { get { return D.Text("DefaultValue"); } }

        public string ValidationExpression { get { return D.Text("ValidationExpression"); } }

        public ValueTypeEnum ValueType
        {
            // D.ValueType is cast through int to the native ValueType, so the engine enum's
            // numbers must line up with the native codes. Reordering either enum changes the
            // mapping without a compile error.
            get { return unmanagedValueTypeToManagedValueType((MiveTra.RenneTo.Config.Library.IAttributeDescription.ValueType)(int)D.ValueType); }
        }

        public ValidationTypeEnum ValidationType
        {
            // The integer is lowered by one before the cast, so the engine value with integer n is
            // looked up as native code n - 1. Example: an engine value of 3 is treated as native
            // code 2.
            get { return unmanagedValidationTypeToManagedValidationType((MiveTra.RenneTo.Config.Library.IAttributeDescription.ValidationType)((int)D.ValidationType - 1)); }
        }

        public AttributeTypeEnum AttributeType
        {
            // Same integer cast as ValueType, with no offset.
            get { return unmanagedAttributTypeToManagedAttributeType((MiveTra.RenneTo.Config.Library.IAttributeDescription.AttributeType)(int)D.AttributeType); }
        }

        public PermissionTypeEnum PermissionType
        {
            // Same integer cast with no offset. Every code other than read becomes ReadWrite in
            // the mapping.
            get { return unmanagedPermissionTypeToManagedPermissionType((MiveTra.RenneTo.Config.Library.IAttributeDescription.PermissionType)(int)D.PermissionType); }
        }

        public PresentationTypeEnum PresentationType
        {
            get
            {
                // D.PresentationType is already the managed enum. Each listed member goes through
                // the native mapping and comes back as itself, and any other member is returned as
                // it is. So the result equals D.PresentationType, and the mapping's Undefined
                // fallback is not reached from here.
                switch (D.PresentationType)
                {
                    case PresentationTypeEnum.Default:
                        return unmanagedPresentationTypeToManagedPresentationType(MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType.PRESENTATIONTYPE_DEFAULT);
                    case PresentationTypeEnum.Invisible:
                        return unmanagedPresentationTypeToManagedPresentationType(MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType.PRESENTATIONTYPE_INVISIBLE);
                    case PresentationTypeEnum.ReadOnly:
                        return unmanagedPresentationTypeToManagedPresentationType(MiveTra.RenneTo.Config.Library.IAttributeDescription.PresentationType.PRESENTATIONTYPE_READONLY);
                    default:
                        return D.PresentationType;
                }
            }
        }

        public bool Identifier { get { return D.Identifier; } }

        public bool CaseInsensitive { get { return D.CaseInsensitive; } }

        public string DescriptionId { get { return D.Text("DescriptionId"); } }

        public string ResolvedDescriptionId { get { return D.ResolvedDescriptionId; } }

        public string Reference { get { return D.Text("Reference"); } }

        public uint SortId { get { return D.SortId; } }

        public string DllClass { get { return D.Text("DllClass"); } }

        public string DllName { get { return D.Text("DllName"); } }

        public string Info1 { get { return D.Text("Info1"); } }

        public string Info1Description { get { return D.Text("Info1Description"); } }

        public string Info2 { get { return D.Text("Info2"); } }

        public string Info2Description { get { return D.Text("Info2Description"); } }

        public string Info3 { get { return D.Text("Info3"); } }

        public string Info3Description { get { return D.Text("Info3Description"); } }

        public string Info4 { get { return D.Text("Info4"); } }

        public string Info4Description { get { return D.Text("Info4Description"); } }

        public string Info5 { get { return D.Text("Info5"); } }

        public string Info5Description { get { return D.Text("Info5Description"); } }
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
        private CfgValidationInfo I
        {
            // Resolved on each read, with no caching between properties.
            get { unsafe { return Native.Target<CfgValidationInfo>(_validationInfoRef); } }
        }

        public int Id
        {
            get { return I.Id; }
        }

        public string RawText
        {
            get { return I.RawText; }
        }

        public string ResolvedText
        {
            get { return I.ResolvedText; }
        }

        public System.Collections.Generic.IEnumerable<string> FillingWords
        {
            // Copied into a new List, so the caller cannot change the engine's filling words
            // through the result.
            get { return new System.Collections.Generic.List<string>(I.FillingWords); }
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

        /// <summary>
        /// Stores the pointer unchecked. Element.DocumentChanges hands engine changes to
        /// Wrap.DocumentChange.
        /// </summary>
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
        private CfgDocumentChange C
        {
            // Resolves the pointer on each property read.
            get { unsafe { return Native.Target<CfgDocumentChange>(_documentChangeRef); } }
        }

        public uint Id
        {
            get { return C.Id; }
        }

        public string DateTime
        {
            // Returned as the engine's string, not parsed into a System.DateTime, so callers that
            // need a date must parse it themselves.
            get { return C.DateTime; }
        }

        public DocumentChangeType Type
        {
            // C.Type is already the native Type, so it goes into the switch without a cast.
            get { return unmanagedDocumentChangeTypeToDocumentChangeType(C.Type); }
        }

        public string ResolvedText
        {
            get { return C.ResolvedText; }
        }

        public uint TextId
        {
            get { return C.TextId; }
        }

        public System.Collections.Generic.IEnumerable<string> FillingWords
        {
            // A new List copy, as with ValidationInfo.FillingWords.
            get { return new System.Collections.Generic.List<string>(C.FillingWords); }
        }

        public IDocumentChangeSource Source
        {
            // Wrapped by Wrap.ChangeSource. The engine source's OrgXPath is what Element compares
            // with its own absolute path.
            get { return Wrap.ChangeSource(C.Source); }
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

        /// <summary>
        /// ElementDescription.BaseElementDescriptions builds these directly from pointers made by
        /// Native.P.
        /// </summary>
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
        private CfgBaseElementDescription D
        {
            // Resolved on each read of Name or NamespacePrefix.
            get { unsafe { return Native.Target<CfgBaseElementDescription>(_baseElementDescriptionRef); } }
        }

        public string Name
        {
            get { return D.Name; }
        }

        public string NamespacePrefix
        {
            get { return D.NamespacePrefix; }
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

        /// <summary>
        /// Stores the pointer as given. Values come from the engine on each read through D.
        /// </summary>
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
        private CfgChildElementDescription D
        {
            // Resolved on every property read.
            get { unsafe { return Native.Target<CfgChildElementDescription>(_childElementDescriptionRef); } }
        }

        public string Name
        {
            get { return D.Name; }
        }

        public string NamespacePrefix
        {
            get { return D.NamespacePrefix; }
        }

        public uint MinOccurs
        {
            get { return D.MinOccurs; }
        }

        public uint MaxOccurs
        {
            // Returned from the engine unchanged. Element compares the engine value with
            // CfgChildElementDescription.Unbounded, not with MaxOccursUnbounded.
            get { return D.MaxOccurs; }
        }

        public System.Collections.Generic.IEnumerable<IDefaultElementDescription> DefaultElementDescriptions
        {
            // Unnamed defaults. Named ones come from NamedDefaults below as
            // NamedDefaultElementDescription wrappers.
            get { return Wrap.List(D.Defaults, Wrap.DefaultElementDescription); }
        }

        public System.Collections.Generic.IEnumerable<INamedDefaultElementDescription> NamedDefaultElementDescriptions
        {
            // Each entry has a name plus its own values and nested defaults.
            get { return Wrap.List(D.NamedDefaults, Wrap.NamedDefaultElementDescription); }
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
    internal class DefaultElementDescription : IDefaultElementDescription, IDisposable
    {
        /// <summary>
        /// Stored as given, and this class exposes no accessor for it.
        /// </summary>
        unsafe private MiveTra.RenneTo.Config.Library.IDefaultElementDescription* _defaultElementDescriptionRef;

        //------------------------------------------------------------------------------
        private DefaultElementDescription() { }

        /// <summary>
        /// Stores the pointer unchecked. The properties read through D.
        /// </summary>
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
        private CfgDefaultElementDescription D
        {
            // Resolved on each read, like the other D properties.
            get { unsafe { return Native.Target<CfgDefaultElementDescription>(_defaultElementDescriptionRef); } }
        }

        public string Name
        {
            get { return D.Name; }
        }

        public uint Amount
        {
            get { return D.Amount; }
        }

        public System.Collections.Generic.IEnumerable<IDefaultElementValueDescription> DefaultElementValueDescriptions
        {
            get { return Wrap.List(D.Values, Wrap.DefaultElementValueDescription); }
        }

        public System.Collections.Generic.IEnumerable<IDefaultElementDescription> DefaultElementDescriptions
        {
            // Defaults nest: each wrapped entry exposes its own DefaultElementDescriptions, so
            // walking the whole tree means recursing through them.
            get { return Wrap.List(D.Defaults, Wrap.DefaultElementDescription); }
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
