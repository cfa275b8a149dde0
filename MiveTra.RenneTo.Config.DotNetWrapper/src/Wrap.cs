/*
 * Converts between engine-side Cfg objects and the public interface wrappers, in both directions.
 * The first region builds a new wrapper around an engine object on every call, so two calls for
 * the same object give different wrapper instances. Most of those factories turn null into null.
 * The second region goes back: it accepts only this assembly's own wrapper classes, and any other
 * implementation of an interface, or null, maps to null. ConfigEngineException wraps the library
 * errors once, when it is built, and then formats them for Message, InternalError and ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// Maps engine objects to their wrappers and wrappers back to engine objects.
    /// </summary>
    internal static unsafe class Wrap
    {
        #region engine object to wrapper

        public static List<TW> List<TE, TW>(IEnumerable<TE> items, Func<TE, TW> wrap)
        {
            // ToList makes a snapshot: wrap runs once per item now, not on every enumeration. Null
            // items reach wrap, and factories that test for null put null entries in the list.
            return items.Select(wrap).ToList();
        }

        public static IDocumentManager Manager(CfgManager m)
        {
            // Every call creates a new DocumentManager, so callers should not compare wrappers by
            // reference.
            return m == null ? null : new DocumentManager(Native.P<Library.IDocumentManager>(m));
        }

        public static IDocument Document(CfgDocument d)
        {
            return d == null ? null : new Document(Native.P<Library.IDocument>(d));
        }

        public static IElement Element(CfgElement e)
        {
            return e == null ? null : new Element(Native.P<Library.IElement>(e));
        }

        /// <summary>One of the 20 typed attribute classes, chosen by the value type (NotDefined without description).</summary>
        public static IAttribute Attribute(CfgAttribute a)
        {
            if (a == null)
            {
                return null;
            }
            // The value type alone picks the class. Callers casting to a typed interface depend on
            // this mapping, e.g. DoubleValue gives a DoubleAttribute whose Value parses the raw
            // text. Any type not listed falls to NotDefinedAttribute.
            switch (a.ValueType)
            {
                case ValueTypeEnum.LongValue: return new LongAttribute(Native.P<Library.ILongAttribute>(a));
                case ValueTypeEnum.StringValue: return new StringAttribute(Native.P<Library.IStringAttribute>(a));
                case ValueTypeEnum.BoolValue: return new BoolAttribute(Native.P<Library.IBoolAttribute>(a));
                case ValueTypeEnum.DoubleValue: return new DoubleAttribute(Native.P<Library.IDoubleAttribute>(a));
                case ValueTypeEnum.EnumValue: return new EnumAttribute(Native.P<Library.IEnumAttribute>(a));
                case ValueTypeEnum.EnumListValue: return new EnumListAttribute(Native.P<Library.IEnumListAttribute>(a));
                case ValueTypeEnum.EnumModifiableValue: return new EnumModifiableAttribute(Native.P<Library.IEnumModifiableAttribute>(a));
                case ValueTypeEnum.EnumListModifiableValue: return new EnumListModifiableAttribute(Native.P<Library.IEnumListModifiableAttribute>(a));
                case ValueTypeEnum.NlsValue: return new NlsAttribute(Native.P<Library.INlsAttribute>(a));
                case ValueTypeEnum.IndexValue: return new IndexAttribute(Native.P<Library.IIndexAttribute>(a));
                case ValueTypeEnum.BaseIndexValue: return new BaseIndexAttribute(Native.P<Library.IBaseIndexAttribute>(a));
                case ValueTypeEnum.GeneratedValue: return new GeneratedAttribute(Native.P<Library.IGeneratedAttribute>(a));
                case ValueTypeEnum.FileValue: return new FileAttribute(Native.P<Library.IFileAttribute>(a));
                case ValueTypeEnum.LinkValue: return new LinkAttribute(Native.P<Library.ILinkAttribute>(a));
                case ValueTypeEnum.DllValue: return new DllAttribute(Native.P<Library.IDllAttribute>(a));
                case ValueTypeEnum.FormulaValue: return new FormulaAttribute(Native.P<Library.IFormulaAttribute>(a));
                case ValueTypeEnum.AutoIndexValue: return new AutoIndexAttribute(Native.P<Library.IAutoIndexAttribute>(a));
                case ValueTypeEnum.DateValue: return new DateAttribute(Native.P<Library.IDateAttribute>(a));
                case ValueTypeEnum.SetValue: return new SetAttribute(Native.P<Library.ISetAttribute>(a));
                default: return new NotDefinedAttribute(Native.P<Library.INotDefinedAttribute>(a));
            }
        }

        /// <summary>The manager, document, element or attribute wrapper of a validated object.</summary>
        public static IValidation Validation(CfgValidatable v)
        {
            // The checks run in this order. Anything that is none of the four kinds, and null,
            // reaches the last line and yields null through the as cast.
            if (v is CfgManager)
            {
                return Manager((CfgManager)v);
            }
            if (v is CfgDocument)
            {
                return Document((CfgDocument)v);
            }
            if (v is CfgElement)
            {
                return Element((CfgElement)v);
            }
            return Attribute(v as CfgAttribute);
        }

        public static IValidationInfo ValidationInfo(CfgValidationInfo i)
        {
            // Unlike most factories here, this one has no null test, so the argument reaches
            // Native.P as is.
            return new ValidationInfo(Native.P<Library.IValidationInfo>(i));
        }

        public static IDocumentDescription DocumentDescription(CfgDocumentDescription d)
        {
            return d == null ? null : new DocumentDescription(Native.P<Library.IDocumentDescription>(d));
        }

        public static IElementDescription ElementDescription(CfgElementDescription d)
        {
            return d == null ? null : new ElementDescription(Native.P<Library.IElementDescription>(d));
        }

        public static IAttributeDescription AttributeDescription(CfgAttributeDescription d)
        {
            return d == null ? null : new AttributeDescription(Native.P<Library.IAttributeDescription>(d));
        }

        public static IChildElementDescription ChildElementDescription(CfgChildElementDescription d)
        {
            return new ChildElementDescription(Native.P<Library.IChildElementDescription>(d));
        }

        public static IDefaultElementDescription DefaultElementDescription(CfgDefaultElementDescription d)
        {
            return new DefaultElementDescription(Native.P<Library.IDefaultElementDescription>(d));
        }

        public static IDefaultElementValueDescription DefaultElementValueDescription(CfgDefaultElementValueDescription d)
        {
            return new DefaultElementValueDescription(Native.P<Library.IDefaultElementValueDescription>(d));
        }

        public static INamedDefaultElementDescription NamedDefaultElementDescription(CfgNamedDefaultElementDescription d)
        {
            return d == null ? null : new NamedDefaultElementDescription(Native.P<Library.INamedDefaultElementDescription>(d));
        }

        public static IAppendableElementDescription Appendable(CfgAppendable d)
        {
            return new AppendableElementDescription(Native.P<Library.IAppendableElementDescription>(d));
        }

        public static IEnumTypeDescription EnumTypeDescription(CfgEnumTypeDescription d)
        {
            return d == null ? null : new EnumTypeDescription(Native.P<Library.IEnumTypeDescription>(d));
        }

        public static IEnumTypeValueDescription EnumTypeValueDescription(CfgEnumTypeValueDescription d)
        {
            return d == null ? null : new EnumTypeValueDescription(Native.P<Library.IEnumTypeValueDescription>(d));
        }

        public static INls Nls(CfgNls n)
        {
            return n == null ? null : new Nls(Native.P<Library.INls>(n));
        }

        public static INlsText NlsText(CfgNlsText t)
        {
            return t == null ? null : new NlsText(Native.P<Library.INlsText>(t));
        }

        public static IMetaData MetaData(CfgMetaData m)
        {
            return new MetaData(Native.P<Library.IMetaData>(m));
        }

        public static IMetaDataItem MetaDataItem(CfgMetaDataItem i)
        {
            return new MetaDataItem(Native.P<Library.IMetaDataItem>(i));
        }

        public static IVersion Version(CfgVersion v)
        {
            return new Version(Native.P<Library.IVersion>(v));
        }

        public static IDocumentChange DocumentChange(CfgDocumentChange c)
        {
            return new DocumentChange(Native.P<Library.IDocumentChange>(c));
        }

        public static IDocumentComment DocumentComment(CfgDocumentComment c)
        {
            return new DocumentComment(Native.P<Library.IDocumentComment>(c));
        }

        /// <summary>The source wrapper matching the change type (null for manager, document and Nls changes).</summary>
        public static IDocumentChangeSource ChangeSource(CfgChangeSource s)
        {
            // Only these five change types get a source. Every other type returns null, so callers
            // must handle a null source.
            switch (s.Type)
            {
                case Library.IDocumentChange.Type.TypeElement: return new DocumentChangeSourceElement(Native.P<Library.IDocumentChangeSourceElement>(s));
                case Library.IDocumentChange.Type.TypeAttribute: return new DocumentChangeSourceAttribute(Native.P<Library.IDocumentChangeSourceAttribute>(s));
                case Library.IDocumentChange.Type.TypeNlsText: return new DocumentChangeSourceNlsText(Native.P<Library.IDocumentChangeSourceNlsText>(s));
                case Library.IDocumentChange.Type.TypeMetaData: return new DocumentChangeSourceMetaData(Native.P<Library.IDocumentChangeSourceMetaData>(s));
                case Library.IDocumentChange.Type.TypeMetaDataItem: return new DocumentChangeSourceMetaDataItem(Native.P<Library.IDocumentChangeSourceMetaDataItem>(s));
                default: return null;
            }
        }

        public static IRecordingSet RecordingSet(CfgRecordingSet r)
        {
            return new RecordingSet(Native.P<Library.IRecordingSet>(r));
        }

        /// <summary>A part wrapper holding its own copy of the engine part.</summary>
        public static IDocumentPart DocumentPart(CfgDocumentPart p)
        {
            return new DocumentPart(Native.P<Library.IDocumentPart>(p));
        }

        public static INlsTextError NlsTextError(CfgNlsTextError e)
        {
            return new NlsTextError(Native.P<Library.INlsTextError>(e));
        }

        #endregion

        #region wrapper to engine object

        public static CfgManager Manager(IDocumentManager m)
        {
            // The as cast makes a foreign implementation of the interface return null instead of
            // throwing.
            var w = m as DocumentManager;
            // The reference kept in the wrapper is turned back into the engine object through
            // Native.Target. The same pattern repeats in the methods below.
            return w == null ? null : Native.Target<CfgManager>(w.GetDocumentManagerRef());
        }

        public static CfgElement Element(IElement e)
        {
            var w = e as Element;
            return w == null ? null : Native.Target<CfgElement>(w.GetElementRef());
        }

        public static CfgAttribute Attribute(IAttribute a)
        {
            var w = a as Attribute;
            return w == null ? null : Native.Target<CfgAttribute>(w.GetAttributeRef());
        }

        public static CfgElementDescription ElementDescription(IElementDescription d)
        {
            var w = d as ElementDescription;
            return w == null ? null : Native.Target<CfgElementDescription>(w.GetElementDescriptionRef());
        }

        public static CfgAppendable Appendable(IAppendableElementDescription d)
        {
            var w = d as AppendableElementDescription;
            return w == null ? null : Native.Target<CfgAppendable>(w.GetAppendableElementDescriptionRef());
        }

        public static CfgDocumentDescription DocumentDescription(IDocumentDescription d)
        {
            var w = d as DocumentDescription;
            return w == null ? null : Native.Target<CfgDocumentDescription>(w.GetDocumentDescriptionRef());
        }

        public static CfgMetaData MetaData(IMetaData m)
        {
            var w = m as MetaData;
            return w == null ? null : Native.Target<CfgMetaData>(w.GetMetaDataRef());
        }

        public static CfgMetaDataItem MetaDataItem(IMetaDataItem i)
        {
            var w = i as MetaDataItem;
            return w == null ? null : Native.Target<CfgMetaDataItem>(w.GetMetaDataItemRef());
        }

        public static CfgNlsText NlsText(INlsText t)
        {
            var w = t as NlsText;
            return w == null ? null : Native.Target<CfgNlsText>(w.GetNlsTextRef());
        }

        public static CfgRecordingSet RecordingSet(IRecordingSet r)
        {
            var w = r as RecordingSet;
            return w == null ? null : Native.Target<CfgRecordingSet>(w.GetRecordingSetRef());
        }

        public static CfgEnumTypeValueDescription EnumTypeValueDescription(IEnumTypeValueDescription v)
        {
            var w = v as EnumTypeValueDescription;
            return w == null ? null : Native.Target<CfgEnumTypeValueDescription>(w.GetEnumTypeValueDescriptionRef());
        }

        public static CfgDocumentPart DocumentPart(IDocumentPart p)
        {
            var w = p as DocumentPart;
            // This one reads the reference through GetDocumentPart, unlike the Get…Ref accessors
            // of the other wrappers.
            return w == null ? null : Native.Target<CfgDocumentPart>(w.GetDocumentPart());
        }

        public static List<CfgElement> Elements(IEnumerable<IElement> elements)
        {
            // A null sequence gives an empty list. Null entries and non-Element wrappers are
            // dropped, so [e1, null, e2] gives two engine elements.
            return elements == null ? new List<CfgElement>() : elements.Select(Element).Where(e => e != null).ToList();
        }

        #endregion
    }

    /// <summary>
    /// The exception the engine raises: one or more library errors and the manager they came from.
    /// </summary>
    internal sealed class ConfigEngineException : ConfigException
    {
        /// <summary>
        /// May be null, in which case DocumentManager also returns null.
        /// </summary>
        private readonly CfgManager _manager;
        /// <summary>
        /// Filled only in the constructor. Errors hands out this same list on every read.
        /// </summary>
        private readonly List<IConfigError> _errors;

        internal unsafe ConfigEngineException(CfgManager manager, IEnumerable<CfgError> errors)
        {
            _manager = manager;
            _errors = new List<IConfigError>();
            // The error sequence is enumerated once. Each error is wrapped in a LibraryError first
            // and only then passed to Native.Free.
            foreach (var error in errors)
            {
                _errors.Add(new LibraryError(Native.P<Library.IError>(error)));
                Native.Free(error);
            }
        }

        public override IDocumentManager DocumentManager
        {
            // Each read builds a new manager wrapper.
            get { return Wrap.Manager(_manager); }
        }

        public override IEnumerable<IConfigError> Errors
        {
            get { return _errors; }
        }

        public override string Message
        {
            // One line per error with its resolved text. No errors gives an empty string.
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.ResolvedText)); }
        }

        public override string InternalError
        {
            // Entries are joined with no separator.
            get { return string.Concat(_errors.Select(e => e.ToInternalString)); }
        }

        public override string ToString()
        {
            // Each line reads "Id: text". Two errors give two such lines separated by
            // Environment.NewLine.
            return string.Join(Environment.NewLine, _errors.Select(e => e.Id + ": " + e.ResolvedText));
        }
    }
}
