/*
 * Wraps one native document pointer and forwards every member to the CfgDocument that D resolves
 * from it, or to that document's manager through D.Mgr. Managed interface arguments are turned
 * into native objects through the Wrap helpers, and native results are turned back the same way.
 * XPath members run CfgXPath at document level with a null context and then keep only elements or
 * only attributes. Parameterless overloads fill in fixed defaults and call the fuller forms.
 * Disposal frees nothing here; it only suppresses finalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region class Document

    /// <summary>
    /// Managed view of one native document; callers outside this assembly see it only as IDocument.
    /// </summary>
    internal class Document : IDocument, IDisposable
    {
        #region variables

        /// <summary>
        /// This is the wrapper's only state. Every member re-reads the native document through D,
        /// so nothing from the native side is cached here.
        /// </summary>
        private unsafe Library.IDocument* _documentRef = null;

        #endregion


        #region construction / destruction

        // constructor for a wrapper instance (only instantiable in assembly CDocument::dotNETWrapper)
        public unsafe Document(Library.IDocument* documentRef)
        {
            // Kept as given, null included; the native document must stay alive while this wrapper
            // is used.
            _documentRef = documentRef;

        } // constructor

        #endregion


        #region implementation of IDocument

        /// <summary>
        /// The target is resolved on each access rather than stored. Members that use both D and
        /// D.Mgr resolve it more than once per call.
        /// </summary>
        private CfgDocument D
        {
            get { unsafe { return Native.Target<CfgDocument>(_documentRef); } }
        }

        public ValidationState ValidationState
        {
            // The native state value is converted to the managed ValidationState enum on every
            // read.
            get { return DotNetHelper.ConvertValidationState(D.State); }
        }

        public IEnumerable<IValidationInfo> ValidationInfo
        {
            get { return Wrap.List(D.Infos, Wrap.ValidationInfo); }
        }

        public IDocumentManager DocumentManager
        {
            get { return Wrap.Manager(D.Mgr); }
        }

        public IEnumerable<IElement> RootElements
        {
            get { return Wrap.List(D.Roots, Wrap.Element); }
        }

        public IElement SelectElement(string xpath)
        {
            // A match set can mix node kinds, and OfType keeps only elements. If the XPath matches
            // only attributes, or nothing at all, FirstOrDefault hands null to Wrap.Element.
            return Wrap.Element(CfgXPath.Select(D.Mgr, D, null, xpath).OfType<CfgElement>().FirstOrDefault());
        }

        public IEnumerable<IElement> SelectElements(string xpath)
        {
            return Wrap.List(CfgXPath.Select(D.Mgr, D, null, xpath).OfType<CfgElement>(), Wrap.Element);
        }

        public IAttribute SelectAttribute(string xpath)
        {
            // This is the attribute counterpart of SelectElement: element matches are dropped, and
            // a result with no attribute passes null to Wrap.Attribute.
            return Wrap.Attribute(CfgXPath.Select(D.Mgr, D, null, xpath).OfType<CfgAttribute>().FirstOrDefault());
        }

        public IEnumerable<IAttribute> SelectAttributes(string xpath)
        {
            return Wrap.List(CfgXPath.Select(D.Mgr, D, null, xpath).OfType<CfgAttribute>(), Wrap.Attribute);
        }

        public IEnumerable<IAttribute> SelectPossibleAttributes(string xpath)
        {
            // Unlike the Select methods, the result of SelectPossible is passed to Wrap.List
            // without any OfType filter.
            return Wrap.List(CfgXPath.SelectPossible(D.Mgr, D, null, xpath), Wrap.Attribute);
        }

        public IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions(bool resolveAbstractElements)
        {
            // The last argument is false here. The MinMaxCheck variant makes the same call with
            // true, which is the only difference between the two.
            return Wrap.List(D.Mgr.Appendables(D, null, resolveAbstractElements, false), Wrap.Appendable);
        }

        public IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions()
        {
            // With no argument, resolveAbstractElements defaults to true.
            return GetAppendableElementDescriptions(true);
        }

        public IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck(bool resolveAbstractElements)
        {
            return Wrap.List(D.Mgr.Appendables(D, null, resolveAbstractElements, true), Wrap.Appendable);
        }

        public IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck()
        {
            return GetAppendableElementDescriptionsWithMinMaxCheck(true);
        }

        public IElement AddElement(IAppendableElementDescription appendableElementDescription, IElement previousSiblingElement)
        {
            // This overload passes the wrapped sibling and false as the final flag. The overload
            // below passes a null sibling and true instead.
            return Wrap.Element(D.Mgr.AddElement(D, null, Wrap.Appendable(appendableElementDescription), Wrap.Element(previousSiblingElement), false));
        }

        public IElement AddElement(IAppendableElementDescription appendableElementDescription)
        {
            return Wrap.Element(D.Mgr.AddElement(D, null, Wrap.Appendable(appendableElementDescription), null, true));
        }

        public void RemoveElement(IElement element)
        {
            var e = Wrap.Element(element);
            // Only the single-element removal checks for null. The batch methods below pass
            // whatever Wrap.Elements yields straight to the manager.
            if (e != null)
            {
                D.Mgr.RemoveElement(e);
            }
        }

        public void RemoveElementsFromDocument(IEnumerable<IElement> elements)
        {
            // Elements are removed one at a time through the manager, in the order Wrap.Elements
            // returns them.
            foreach (var e in Wrap.Elements(elements))
            {
                D.Mgr.RemoveElement(e);
            }
        }

        public void SetCommentedOutFromDocument(IEnumerable<IElement> elements, bool commentedOut)
        {
            foreach (var e in Wrap.Elements(elements))
            {
                // The same commentedOut value is applied to each element, one manager call per
                // element.
                D.Mgr.SetCommentedOut(e, commentedOut);
            }
        }

        public IElement ReplaceElement(IElement childElement, IElement newChildElement)
        {
            return Wrap.Element(D.Mgr.ReplaceElement(Wrap.Element(childElement), Wrap.Element(newChildElement)));
        }

        public IElement ReplaceElement(IElement childElement, IAppendableElementDescription appendableElementDescription, bool keepExistingChildElements)
        {
            return Wrap.Element(D.Mgr.ReplaceElement(Wrap.Element(childElement), Wrap.Appendable(appendableElementDescription), keepExistingChildElements));
        }

        public IElement ReplaceAbstractElement(IElement abstractElement, IElementDescription newElementDescription)
        {
            return Wrap.Element(D.Mgr.ReplaceAbstractElement(Wrap.Element(abstractElement), Wrap.ElementDescription(newElementDescription)));
        }

        public void MoveElement(IElement moveElement, IElement newPreviousSiblingElement)
        {
            D.Mgr.MoveElement(Wrap.Element(moveElement), Wrap.Element(newPreviousSiblingElement));
        }

        public void RemoveUnusedNlsTexts()
        {
            D.Mgr.RemoveUnusedNlsTexts(D);
        }

        public INls Nls
        {
            get { return Wrap.Nls(D.Nls); }
        }

        public IEnumerable<IElement> Paste(IDocumentPart documentPart, IElement previousSiblingElement)
        {
            var previous = Wrap.Element(previousSiblingElement);
            // The insertion parent is taken from the previous sibling's Parent. With a null
            // sibling, both parent and sibling are null, which is the same call the one-argument
            // overload makes.
            return Wrap.List(D.Mgr.Paste(D, previous == null ? null : previous.Parent, Wrap.DocumentPart(documentPart), previous), Wrap.Element);
        }

        public IEnumerable<IElement> Paste(IDocumentPart documentPart)
        {
            return Wrap.List(D.Mgr.Paste(D, null, Wrap.DocumentPart(documentPart), null), Wrap.Element);
        }

        public IEnumerable<IDocumentChange> DocumentChanges
        {
            get { return Wrap.List(D.Changes, Wrap.DocumentChange); }
        }

        public IEnumerable<IDocumentComment> DocumentComments
        {
            get { return Wrap.List(D.Comments, Wrap.DocumentComment); }
        }

        public void AddDocumentComment(IEnumerable<uint> changeIds, string user, string text)
        {
            // A null changeIds is replaced by an empty array, so the manager always receives a
            // collection.
            D.Mgr.AddComment(D, changeIds ?? new uint[0], user, text);
        }

        #endregion


        #region implementation of IDisposable

        // different access to finalization disposal
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        } // Dispose


        /// <summary>
        /// Dispose(bool) is empty, so this only suppresses finalization; the native document is not
        /// released by this wrapper.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // disable the destruction of C# objects, it needs to be done by hand
        } // Dispose

        #endregion


    } // class Document

    #endregion


} // namespace MiveTra.RenneTo.Config.DotNetWrapper
