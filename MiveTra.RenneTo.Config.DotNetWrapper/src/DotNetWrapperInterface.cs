/*
 * Declares the public contract of the config wrapper as enums and interfaces only, with no
 * behavior. A document manager owns documents and document descriptions and reads and writes a
 * file. It also controls validation, generation, undo and redo, logging, comments and recording. A
 * document holds root elements, and each element holds attributes and child elements, with the
 * description that governs it. Elements, attributes, documents and the manager all extend
 * IValidation, so a ValidationState can be read at every level. Copied or cut elements travel as
 * an IDocumentPart that Paste takes back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
	/// <summary>
	/// Underlying values run from 0 for OkState to 3 for NoState.
	/// </summary>
	public enum ValidationState : int
	{
		OkState,
		WarningState,
		ErrorState,
		NoState,
		/// <summary>
		/// Valid and Invalid are aliases, not new states: Valid equals OkState (0) and Invalid
		/// equals ErrorState (2). A switch therefore cannot list both a state and its alias as case
		/// labels, and ToString on such a value may print either name.
		/// </summary>
		Valid = OkState,
		Invalid = ErrorState
    };

    /// <summary>
    /// Implicit values run from 0 for Default to 3 for NotInsertable;
    /// IElementDescription.InsertCategory reports one of them.
    /// </summary>
    public enum InsertCategoryEnum : int
    {
		Default,
		Transparent,
		Abstract,
		NotInsertable
    };

	/// <summary>
	/// No underlying type is given, so it is int; IDocumentChange.Type returns one of these eight
	/// members.
	/// </summary>
	public enum DocumentChangeType
	{
		TypeDocumentManager,
		TypeDocument,
		TypeElement,
		TypeAttribute,
		TypeNls,
		TypeNlsText,
		TypeMetaData,
		TypeMetaDataItem
	}

    public enum ErrorCategory
    {
		/// <summary>
		/// Error is fixed at 0 and Fatal at 1.
		/// </summary>
		Error      = 0,
		Fatal      = 1,
		/// <summary>
		/// RuntimeError is an alias for Fatal with the value 1, so the two cannot be told apart at
		/// run time.
		/// </summary>
		RuntimeError = Fatal
    };

	public enum ValueTypeEnum : int
	{
		/// <summary>
		/// Members are numbered by position from 0, so NotDefinedValue is 0, DoubleValue is 4,
		/// LinkValue is 14 and SetValue is 19. Inserting a member before the end renumbers every
		/// member after it for any code that stores or passes these values as int.
		/// IAttributeDescription.ValueType reports one of them.
		/// </summary>
		NotDefinedValue,
		LongValue,
		StringValue,
		BoolValue,
		DoubleValue,
		EnumValue,
		EnumListValue,
		EnumModifiableValue,
		EnumListModifiableValue,
		NlsValue,
		IndexValue,
		BaseIndexValue,
		GeneratedValue,
		FileValue,
		LinkValue,
		DllValue,
		FormulaValue,
		AutoIndexValue,
		DateValue,
        SetValue
	};

	public enum ValidationTypeEnum : int
	{
		/// <summary>
		/// Numbering starts at 1, so Regexp is 2 and XPathLinkValue is 7; the default value of this
		/// enum, 0, matches no named member.
		/// </summary>
		None = 1,
		Regexp,
		Formula,
		Minmax,
		StartAndOffset,
		SprintfFormat,
        XPathLinkValue
	};

	public enum EnumType : int
	{
		/// <summary>
		/// Values run from 0 to 2; IEnumTypeDescription.Type reports one of them.
		/// </summary>
		NameType,
		NlsType,
		IndexType
	}

	public enum AttributeTypeEnum : int
	{
		/// <summary>
		/// Required is 0, Optional is 1 and Undefined is 2, as reported by
		/// IAttributeDescription.AttributeType.
		/// </summary>
		Required,
		Optional,
		Undefined
	}

	public enum PermissionTypeEnum : int
	{
		/// <summary>
		/// Only two levels exist: Read is 0 and ReadWrite is 1.
		/// </summary>
		Read,
		ReadWrite
	}

	public enum PresentationTypeEnum : int
	{
		/// <summary>
		/// Default is 0, Invisible 1, TreeText 2, ReadOnly 3 and Undefined 4.
		/// </summary>
		Default,
		Invisible,
		TreeText,
		ReadOnly,
		Undefined
	}

	/// <summary>
	/// A single text with an Id, created through the INls.CreateNlsText overloads and listed by
	/// INls.NlsTexts; its Nls property leads back to an INls.
	/// </summary>
	public interface INlsText
	{
		// public properties
		string Id
		{
			get;
		}
		
		string Text
		{
			get;
			set;
		}

        /// <summary>
        /// Reads the text for a named language, whereas the Text property takes no language
        /// argument.
        /// </summary>
        string GetText(string language);

        void SetText(string language, string text);

        /// <summary>
        /// Overload without a language argument, beside the two-argument SetText above.
        /// </summary>
        void SetText(string text);

		string Note
		{
			get;
		}

		/// <summary>
		/// Translate can be written, unlike Note, which is read-only.
		/// </summary>
		bool Translate
		{
			get;
			set;
		}

		INls Nls
		{
			get;
		}
	}

	/// <summary>
	/// IDocument.Nls, IDocumentDescription.Nls, INlsAttribute.Nls and INlsText.Nls all return this
	/// type. It keeps an actual and a main language, both settable, beside the language list.
	/// </summary>
	public interface INls
	{
		// public properties
		string ActualLanguage
		{
			get;
			set;
		}

		string MainLanguage
		{
			get;
			set;
		}

		IEnumerable<string> Languages
		{
			get;
		}

		IEnumerable<INlsText> NlsTexts
		{
			get;
		}

		// public methodes
		void AddLanguage(string language);
		void RemoveLanguage(string language);

		/// <summary>
		/// Four overloads, each dropping the leftmost remaining parameter: (language, id,
		/// sourceText), (id, sourceText), (sourceText) and ().
		/// </summary>
		INlsText CreateNlsText(string language, string id, string sourceText);
		INlsText CreateNlsText(string id, string sourceText);
		INlsText CreateNlsText(string sourceText);
		INlsText CreateNlsText();

        /// <summary>
        /// Converts between ISO 639-1 two-letter and ISO 639-2 three-letter language codes, one
        /// direction per method.
        /// </summary>
        string Iso639_1ToIso639_2(string languageIso639_1);
        string Iso639_2ToIso639_1(string languageIso639_2);
	}

	// NlsAttribute -----------------------------------------------------------
	public interface INlsAttribute : IAttribute
	{
		// public properties
		INlsText Value
		{
			// Value holds an INlsText object rather than a string; the string forms stay available
			// through IAttribute.
			get;
			set;
		}

		INls Nls
		{
			get;
		}
	}

	/// <summary>
	/// Describes one error: its category and numeric Id, its text in raw and resolved form with a
	/// list of filling words, and the function, file and line recorded for it.
	/// </summary>
	public interface IConfigError
	{
		// public properties
		ErrorCategory ErrorCategory
		{
			get;
		}

		/// <summary>
		/// Id and Line are uint, so neither can be negative.
		/// </summary>
		uint Id
		{
			get;
		}

		bool UserMessage
		{
			get;
		}

		// TextSource
		string RawText
		{
			get;
		}

		string ResolvedText
		{
			get;
		}

		IEnumerable<string> FillingWords
		{
			get;
		}

		// ErrorCodeSource
		string Function
		{
			get;
		}

		string File
		{
			get;
		}

		uint Line
		{
			get;
		}

		// Misc
		string ToInternalString
		{
			// ToInternalString is a read-only property, not a method, so it is read without
			// parentheses.
			get;
		}
	}

	/// <summary>
	/// Pairs an IConfigError with a Source string; IDocumentManager.CheckNlsTexts returns a
	/// sequence of these.
	/// </summary>
	public interface INlsTextError
	{
		// public properties
		string Source
		{
			get;
		}

		IConfigError Error
		{
			get;
		}
	}

    // Header stuff -----------------------------------------------------------
	public interface IHeader
	{
		// public properties
		string CompanyId
		{
			// IDocumentManager.Header returns this. Every member except the two versions is a
			// settable string, including Created and Modified, which are not DateTime values.
			get;
			set;
		}
		string Name
		{
			get;
			set;
		}
		string Creator
		{
			get;
			set;
		}
		string Created
		{
			get;
			set;
		}
		string Modifier
		{
			get;
			set;
		}
		string Modified
		{
			get;
			set;
		}
		string Info1
		{
			get;
			set;
		}
		string Info2
		{
			get;
			set;
		}
		string Info3
		{
			get;
			set;
		}
		string Info4
		{
			get;
			set;
		}
		string Info5
		{
			get;
			set;
		}
		/// <summary>
		/// ModelVersion and Version have no setter, but IVersion exposes setters for its four parts
		/// and SetVersionFromString. A version is therefore changed through the returned object
		/// rather than replaced.
		/// </summary>
		IVersion ModelVersion
		{
			get;
		}
		IVersion Version
		{
			get;
		}
		string Type
		{
			get;
			set;
		}
	};

    // Validation stuff -------------------------------------------------------
	public interface IValidationInfo
	{
		/// <summary>
		/// Id is an int here, while IConfigError.Id is a uint.
		/// </summary>
		int Id
		{
			get;
		}

		string RawText
		{
			get;
		}

		string ResolvedText
		{
			get;
		}

		IEnumerable<string> FillingWords
		{
			get;
		}
	}

	/// <summary>
	/// Base of IElement, IAttribute, IDocument and IDocumentManager, so any of them can come back
	/// from FindValidationsByValidationState and be checked for its state and info list.
	/// </summary>
	public interface IValidation
	{
		// public properties
		ValidationState ValidationState
		{
			get;
		}

		IEnumerable<IValidationInfo> ValidationInfo
		{
			get;
		}
	}

	/// <summary>
	/// Node of the element tree. It reaches up through ParentElement and Document, sideways through
	/// the two sibling properties, and down through ChildElements.
	/// </summary>
	public interface IElement : IValidation
	{
		// public properties
		string Name
		{
			get;
		}

		IEnumerable<IAttribute> Attributes
		{
			get;
		}

		IAttribute GetAttribute(string attributeName);
		/// <summary>
		/// SetAttributeRawValue returns an IAttribute, just as GetAttribute does.
		/// </summary>
		IAttribute SetAttributeRawValue(string attributeName, string attributeRawValue);
		
		IDocument Document
		{
			get;
		}
		
		IElement ParentElement
		{
			get;
		}
		IEnumerable<IElement> ChildElements
		{
			get;
		}
		IElement PreviousSiblingElement
		{
			get;
		}

		IElement NextSiblingElement
		{
			get;
		}

		/// <summary>
		/// These are the same five XPath selectors that IDocument declares.
		/// </summary>
		IElement SelectElement(string xpath);
		IEnumerable<IElement> SelectElements(string xpath);
		IAttribute SelectAttribute(string xpath);
		IEnumerable<IAttribute> SelectAttributes(string xpath);
		IEnumerable<IAttribute> SelectPossibleAttributes(string xpath);

		IElementDescription ElementDescription
		{
			get;
		}

        IEnumerable<IMetaData> MetaDatas
        {
            get;
        }

		bool CommentedOut
		{
			get;
			set;
		}

		// public methodes
		string CreateAbsoluteXPath();
        /// <summary>
        /// CreateRelativeXPath has overloads for an attribute target and an element target, while
        /// CreateAbsoluteXPath takes no argument.
        /// </summary>
        string CreateRelativeXPath(IAttribute attribute);
        string CreateRelativeXPath(IElement element);

		/// <summary>
		/// GetAppendableElementDescriptions and its MinMaxCheck variant each have an overload with
		/// a resolveAbstractElements flag and one without. Both return
		/// IAppendableElementDescription, the type that AddElement and the three-argument
		/// ReplaceElement take.
		/// </summary>
		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions(bool resolveAbstractElements);
		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions();

        IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck(bool resolveAbstractElements);
		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck();

		IEnumerable<IElementDescription> GetDerivedElementDescriptions();

		/// <summary>
		/// The two-argument form names a previousSiblingElement for the new element, and the
		/// one-argument form omits it.
		/// </summary>
		IElement AddElement(IAppendableElementDescription appendableElementDescription, IElement previousSiblingElement);
		IElement AddElement(IAppendableElementDescription appendableElementDescription);
		
		void RemoveElement(IElement element);

		/// <summary>
		/// Replacement can use an existing element, or a description plus a
		/// keepExistingChildElements flag. For abstract elements it takes an IElementDescription,
		/// the type GetDerivedElementDescriptions returns.
		/// </summary>
		IElement ReplaceElement(IElement childElement, IElement newChildElement);
		IElement ReplaceElement(IElement childElement, IAppendableElementDescription appendableElementDescription, bool keepExistingChildElements);
		IElement ReplaceAbstractElement(IElement abstractElement, IElementDescription newElementDescription);

		/// <summary>
		/// MoveElement takes a previous sibling, following the same convention as the two-argument
		/// AddElement and Paste.
		/// </summary>
		void MoveElement(IElement moveElement, IElement newPreviousSiblingElement);
		
		/// <summary>
		/// AddMetaData returns the new IMetaData, which holds its own items through
		/// AddMetaDataItem.
		/// </summary>
		IMetaData AddMetaData(string name, string origin);
		void RemoveMetaData(IMetaData metaData);

		IEnumerable<IElement> Paste(IDocumentPart documentPart, IElement previousSiblingElement);
		IEnumerable<IElement> Paste(IDocumentPart documentPart);

		IEnumerable<string> GetElementDescriptionNamesWithTooManyChildElements();
		IEnumerable<IElement> GetChildElementsForElementDescriptionName(string name);

		bool HasDocumentChanges
		{
			get;
		}

		IEnumerable<IDocumentChange> DocumentChanges
		{
			get;
		}
	}

	/// <summary>
	/// Common base of every typed attribute interface below; its string forms work whatever the
	/// value type is.
	/// </summary>
	public interface IAttribute : IValidation
	{
		// public properties
		string Name
		{
			get;
		}

		/// <summary>
		/// ResolvedValueAsString is read-only, while RawValueAsString can also be written, so
		/// string-level edits go through the raw form.
		/// </summary>
		string ResolvedValueAsString
		{
			get;
		}

		string RawValueAsString
		{
			get;
			set;
		}

		IElement OwnerElement
		{
			get;
		}

		IAttributeDescription AttributeDescription
		{
			get;
		}

		// public methodes
		string CreateAbsoluteXPath();

		/// <summary>
		/// Clear is declared here, so it applies to every attribute type.
		/// </summary>
		void Clear();
	}

	/// <summary>
	/// Top-level object. Seven feature switches are read/write properties: AutoGenerate,
	/// AutoValidate, AutoResolveLinkAttributes, UndoRedo, Log, Comment and Recording. Beside them
	/// sit explicit methods such as Generate, Validate, ResolveLinkAttributes,
	/// RemoveAllDocumentChanges, RemoveAllComments and CreateRecordingSet.
	/// </summary>
	public interface IDocumentManager : IValidation
	{
		// public properties
		IEnumerable<IDocument> Documents
		{
			get;
		}

		IEnumerable<IDocumentDescription> DocumentDescriptions
		{
			get;
		}

		IHeader Header
		{
			get;
		}

		// public methodes
		IDocument CreateDocument();

		/// <summary>
		/// Read has a form with a readDocumentDescriptions flag and a form without one.
		/// </summary>
		void Read(bool readDocumentDescriptions);
		void Read();
		void Write();

		/// <summary>
		/// Export returns the standard XML as a string rather than writing a file, and import takes
		/// a string.
		/// </summary>
		string ExportToStandardXml(bool exportCommentedOutElements);

		void ImportFromStandardXml(string xmlString);

		// public properties
		string FileName
		{
			get;
			set;
		}

		bool IncludeDocumentDescriptionsInFile
		{
			get;
			set;
		}

		// public methodes
		void AddDocumentDescription(IDocumentDescription documentDescription);
		void AddDocumentDescription(string filename);
		void RemoveDocumentDescription(IDocumentDescription documentDescription);

		IEnumerable<IValidation> FindValidationsByValidationState(ValidationState validationState);

		/// <summary>
		/// CanUndo and CanRedo are methods, not properties, paired with Undo and Redo.
		/// </summary>
		bool CanUndo();
		bool CanRedo();
		void Undo();
		void Redo();

		// public properties
		bool Changed
		{
			// Changed is settable as well as readable.
			get;
			set;
		}

		bool AutoGenerateEnabled
		{
			get;
			set;
		}
		
		//public methodes
		void Generate();
		
		// public properties
		bool AutoValidateEnabled
		{
			get;
			set;
		}
		
		//public methodes
		void Validate();

		// Copy & Paste
		IDocumentPart Copy(IElement element);
		/// <summary>
		/// Copy and Cut each accept a single element or a sequence. They and FromXml return an
		/// IDocumentPart, which IDocument.Paste and IElement.Paste accept and IDocumentPart.ToXml
		/// turns back into a string.
		/// </summary>
		IDocumentPart Copy(IEnumerable<IElement> elements);
		IDocumentPart Cut(IElement element);
		IDocumentPart Cut(IEnumerable<IElement> elements);
		IDocumentPart FromXml(string xmlString);

		/// <summary>
		/// Adds a description from XML text, beside the object and file-name overloads of
		/// AddDocumentDescription.
		/// </summary>
		void AddDocumentDescriptionFromXmlString(string xmlDocumentDescriptionString);

		bool AutoResolveLinkAttributesEnabled
		{
			get;
			set;
		}

		void ResolveLinkAttributes();

		bool UndoRedoEnabled
		{
			get;
			set;
		}

		bool LogEnabled
		{
			get;
			set;
		}
		void RemoveAllDocumentChanges();

		bool CommentEnabled
		{
			get;
			set;
		}
		void RemoveAllComments();


		bool RecordingEnabled
		{
			get;
			set;
		}
		IRecordingSet CreateRecordingSet();
		void RemoveRecordingSet(IRecordingSet  recordingSet);

		IEnumerable<INlsTextError> CheckNlsTexts();
	}

	/// <summary>
	/// Belongs to an IDocumentManager and, unlike IElement, has RootElements instead of a parent.
	/// </summary>
	public interface IDocument : IValidation
	{
		IDocumentManager DocumentManager
		{
			get;
		}

		IEnumerable<IElement> RootElements
		{
			get;
		}
		IElement SelectElement(string xpath);
		IEnumerable<IElement> SelectElements(string xpath);
		IAttribute SelectAttribute(string xpath);
		IEnumerable<IAttribute> SelectAttributes(string xpath);
		IEnumerable<IAttribute> SelectPossibleAttributes(string xpath);

		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions(bool resolveAbstractElements);
		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptions();

		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck(bool resolveAbstractElements);
		IEnumerable<IAppendableElementDescription> GetAppendableElementDescriptionsWithMinMaxCheck();

		IElement AddElement(IAppendableElementDescription appendableElementDescription, IElement previousSiblingElement);
		IElement AddElement(IAppendableElementDescription appendableElementDescription);
		
		void RemoveElement(IElement element);
		/// <summary>
		/// Bulk forms take a sequence of elements; the single-element RemoveElement is declared
		/// just above.
		/// </summary>
		void RemoveElementsFromDocument(IEnumerable<IElement> elements);
		void SetCommentedOutFromDocument(IEnumerable<IElement> elements, bool commentedOut);

		IElement ReplaceElement(IElement childElement, IElement newChildElement);
		IElement ReplaceElement(IElement childElement, IAppendableElementDescription appendableElementDescription, bool keepExistingChildElements);
		IElement ReplaceAbstractElement(IElement abstractElement, IElementDescription newElementDescription);

		void MoveElement(IElement moveElement, IElement newPreviousSiblingElement);

		void RemoveUnusedNlsTexts();
		INls Nls
		{
			get;
		}
		
		IEnumerable<IElement> Paste(IDocumentPart documentPart, IElement previousSiblingElement);
		IEnumerable<IElement> Paste(IDocumentPart documentPart);

		IEnumerable<IDocumentChange> DocumentChanges
		{
			get;
		}

		IEnumerable<IDocumentComment> DocumentComments
		{
			get;
		}
		
		/// <summary>
		/// changeIds are uints, like IDocumentChange.Id and IDocumentComment.ChangeIds, and a
		/// comment can gain more of them later through AddDocumentChangeIds.
		/// </summary>
		void AddDocumentComment(IEnumerable<uint> changeIds, string user, string text);
	}

	/// <summary>
	/// Name and Origin are settable and match the two arguments of IElement.AddMetaData.
	/// </summary>
	public interface IMetaData
	{
		// public properties
		string Name
		{
			get;
			set;
		}

		string Origin
		{
			get;
			set;
		}

		IEnumerable<IMetaDataItem> MetaDataItems
		{
			get;
		}

		// public methodes
		IMetaDataItem AddMetaDataItem(string name, string value);

		void RemoveMetaDataItem(IMetaDataItem metaDataItem);
	}

	public interface IMetaDataItem
	{
		// public properties
		string Name
		{
			get;
			set;
		}

		string Value
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Holds four uint parts. ToString is redeclared so that it is a member of the interface
	/// itself, and SetVersionFromString takes the text form back.
	/// </summary>
	public interface IVersion
	{
		uint Major
		{
			get;
			set;
		}

		uint Minor
		{
			get;
			set;
		}

		uint Build
		{
			get;
			set;
		}

		uint Patch
		{
			get;
			set;
		}

		string ToString();

		void SetVersionFromString(string version);
	}

	/// <summary>
	/// Groups global settings, child-element rules, element descriptions and enum type
	/// descriptions, together with its own INls.
	/// </summary>
	public interface IDocumentDescription
	{
		// public properties
		IGlobalDescription GlobalDescription
		{
			get;
		}

		IEnumerable<IChildElementDescription> ChildElementDescriptions
		{
			get;
		}

		IEnumerable<IElementDescription> ElementDescriptions
		{
			get;
		}

		IEnumerable<IEnumTypeDescription> EnumTypeDescriptions
		{
			get;
		}

		INls Nls
		{
			get;
		}
	}

	public interface IGlobalDescription
	{
		// public properties
		IVersion Version
		{
			get;
		}
		string NamespaceName
		{
			get;
		}
		string NamespacePrefix
		{
			get;
		}
		string RootNode
		{
			get;
		}
		string NodeName
		{
			get;
		}
	}

	/// <summary>
	/// MinOccurs and MaxOccurs are uints; MaxOccursUnbounded is a uint too, not a bool.
	/// </summary>
	public interface IChildElementDescription
	{
		// public properties
		uint MaxOccursUnbounded
		{
			get;
		}
		string Name
		{
			get;
		}
		string NamespacePrefix
		{
			get;
		}
		uint MinOccurs
		{
			get;
		}
		uint MaxOccurs
		{
			get;
		}
		IEnumerable<IDefaultElementDescription> DefaultElementDescriptions
		{
			get;
		}

		IEnumerable<INamedDefaultElementDescription> NamedDefaultElementDescriptions
		{
			get;
		}
	}

	/// <summary>
	/// Carries only a name and a prefix, as returned by
	/// IElementDescription.BaseElementDescriptions.
	/// </summary>
	public interface IBaseElementDescription
	{
		// public properties
		string Name
		{
			get;
		}
		string NamespacePrefix
		{
			get;
		}
	}

	// ElementDescription stuff -----------------------------------------------
	public interface IElementDescription
	{
		// public properties
		string Name
		{
			get;
		}
		IEnumerable<string> Submodels
		{
			get;
		}
		InsertCategoryEnum InsertCategory
		{
			get;
		}
		string DescriptionId
		{
			get;
		}
		string ResolvedDescriptionId
		{
			get;
		}
		string Comment
		{
			get;
		}
		string LargeImage
		{
			get;
		}
		string SmallImage
		{
			get;
		}
		IEnumerable<IAttributeDescription> AttributeDescriptions
		{
			get;
		}
		IEnumerable<IBaseElementDescription> BaseElementDescriptions
		{
			get;
		}
		bool IsDerivedFrom(string @base);
		IEnumerable<IChildElementDescription> ChildElementDescriptions
		{
			get;
		}
		/// <summary>
		/// Each set description adds an EnumName to a name and prefix.
		/// </summary>
		IEnumerable<ISetDescription> SetDescriptions
		{
			get;
		}
	}

	public interface ISetDescription
	{
		// public properties
		string Name
		{
			get;
		}
		string NamespacePrefix
		{
			get;
		}
		string EnumName
		{
			get;
		}
	}
	
	// AttributeDescription stuff ---------------------------------------------
	public interface IAttributeDescription
	{
		// public properties
		string Name
		{
			// ValueType, ValidationType, AttributeType, PermissionType and PresentationType each
			// report a member of the matching enum above. Info1 to Info5 each come with a matching
			// description string.
			get;
		}
		string DefaultValue
		{
			get;
		}
		string ValidationExpression
		{
			get;
		}
		ValueTypeEnum ValueType
		{
			get;
		}
		ValidationTypeEnum ValidationType
		{
			get;
		}
		AttributeTypeEnum AttributeType
		{
			get;
		}
		PermissionTypeEnum PermissionType
		{
			get;
		}
		PresentationTypeEnum PresentationType
		{
			get;
		}
		bool Identifier
		{
			get;
		}
		bool CaseInsensitive
		{
			get;
		}
		string DescriptionId
		{
			get;
		}
		string ResolvedDescriptionId
		{
			get;
		}
		string Reference
		{
			get;
		}
		/// <summary>
		/// SortId is a uint, so it cannot be negative.
		/// </summary>
		uint SortId
		{
			get;
		}
		string DllClass
		{
			get;
		}
		string DllName
		{
			get;
		}
		string Info1
		{
			get;
		}
		string Info1Description
		{
			get;
		}
		string Info2
		{
			get;
		}
		string Info2Description
		{
			get;
		}
		string Info3
		{
			get;
		}
		string Info3Description
		{
			get;
		}
		string Info4
		{
			get;
		}
		string Info4Description
		{
			get;
		}
		string Info5
		{
			get;
		}
		string Info5Description
		{
			get;
		}
	}

	/// <summary>
	/// Lists value descriptions, each of which gives a plain Value and an NLS value as a raw
	/// string, a resolved INlsText and a resolved string.
	/// </summary>
	public interface IEnumTypeDescription
	{
		// public properties
		string Name
		{
			get;
		}
		EnumType Type
		{
			get;
		}
		IEnumerable<IEnumTypeValueDescription> EnumTypeValueDescriptions
		{
			get;
		}
	}

	public interface IEnumTypeValueDescription
	{
		// public properties
		string Value
		{
			get;
		}
		string NlsValue
		{
			get;
		}
		INlsText ResolvedNlsValue
		{
			get;
		}
		string ResolvedNlsValueAsString
		{
			get;
		}
	}

	/// <summary>
	/// A plain name and value pair, used by both default description interfaces below.
	/// </summary>
	public interface IDefaultElementValueDescription
	{
		// public properties
		string Name
		{
			get;
		}
		string Value
		{
			get;
		}
	}

	/// <summary>
	/// Named and unnamed default descriptions both hold DefaultElementDescriptions, so defaults
	/// nest to any depth.
	/// </summary>
	public interface INamedDefaultElementDescription
	{
		// public properties
		string Name
		{
			get;
		}
		IEnumerable<IDefaultElementValueDescription> DefaultElementValueDescriptions
		{
			get;
		}
		IEnumerable<IDefaultElementDescription> DefaultElementDescriptions
		{
			get;
		}
	}

	public interface IDefaultElementDescription
	{
		// public properties
		string Name
		{
			get;
		}
		/// <summary>
		/// Amount is a uint, so it cannot be negative.
		/// </summary>
		uint Amount
		{
			get;
		}
		IEnumerable<IDefaultElementValueDescription> DefaultElementValueDescriptions
		{
			get;
		}
		IEnumerable<IDefaultElementDescription> DefaultElementDescriptions
		{
			get;
		}
	}


	/// <summary>
	/// Pairs an element description with a named default description; this is the type that
	/// AddElement and ReplaceElement take.
	/// </summary>
	public interface IAppendableElementDescription
	{
		IElementDescription ElementDescription
		{
			get;
		}
		INamedDefaultElementDescription NamedDefaultElementDescription
		{
			get;
		}
	}

	// EnumAttribute ----------------------------------------------------------
	public interface IEnumAttribute : IAttribute
	{
		// public properties
		IEnumTypeValueDescription Value
		{
			// Value is typed as IEnumTypeValueDescription, the same type EnumTypeDescription
			// lists, whereas IEnumModifiableAttribute.Value is a plain string.
			get;
			set;
		}
		INlsText NlsValue
		{
			get;
		}

		IEnumTypeDescription EnumTypeDescription
		{
			get;
		}
	}

	// ModifiableEnumAttribute ------------------------------------------------
	public interface IEnumModifiableAttribute : IAttribute
	{
		// public properties
		string Value
		{
			get;
			set;
		}
		INlsText NlsValue
		{
			get;
		}

		IEnumTypeDescription EnumTypeDescription
		{
			get;
		}
	}

	// SetAttribute -----------------------------------------------------------
	public interface ISetAttribute : IAttribute
	{
		// public properties
		IEnumTypeValueDescription Value
		{
			get;
			set;
		}
		INlsText NlsValue
		{
			get;
		}

		IEnumTypeDescription EnumTypeDescription
		{
			get;
		}
		IEnumerable<IEnumTypeValueDescription> FreeSetValues
		{
			get;
		}
	}

	// EnumListModifiableAttribute --------------------------------------------
	public interface IEnumListModifiableAttribute : IAttribute
	{
		// public properties
		string Values
		{
			// Values is a single string here, whereas IEnumListAttribute.Values is a sequence of
			// value descriptions.
			get;
			set;
		}
		INlsText NlsValues
		{
			get;
		}

		IEnumTypeDescription EnumTypeDescription
		{
			get;
		}
	}

	// EnumListAttribute ------------------------------------------------------
	public interface IEnumListAttribute : IAttribute
	{
		// public properties
		IEnumerable<IEnumTypeValueDescription> Values
		{
			get;
			set;
		}
		IEnumerable<INlsText> NlsValues
		{
			get;
		}

		IEnumTypeDescription EnumTypeDescription
		{
			get;
		}
	}

	// StringAttribute --------------------------------------------------------
	public interface IStringAttribute : IAttribute
	{
		// public properties
		string Value
		{
			get;
			set;
		}
	}

	// LongAttribute ----------------------------------------------------------
	public interface ILongAttribute : IAttribute
	{
		// public properties
		int Value
		{
			// Value is a 32-bit signed int.
			get;
			set;
		}
	}

	// GeneratedAttribute -----------------------------------------------------
	public interface IGeneratedAttribute : IAttribute
	{
		// public properties
		string Value
		{
			// Value is read-only, unlike most typed Values.
			get;
		}
	}

	// IndexAttribute ---------------------------------------------------------
	public interface IIndexAttribute : IAttribute
	{
		// public properties
		uint Value
		{
			// Value is a uint, whereas IBaseIndexAttribute.Value is a signed int.
			get;
		}
	}

	public interface IBaseIndexAttribute : IAttribute
	{
		// public properties
		int Value
		{
			get;
		}
	}

	// LinkAttribute ----------------------------------------------------------
	public interface ILinkAttribute : IAttribute
	{
		// public properties
		IAttribute Value
		{
			// Value gets and sets the target attribute itself. ValueAsString has only a setter, so
			// the string form is read through IAttribute.
			get;
			set;
		}
		string ValueAsString
		{
			set;
		}

		IEnumerable<IAttribute> GetAttributes();
	}

	// DoubleAttribute ---------------------------------------------------------
	public interface IDoubleAttribute : IAttribute
	{
		// public properties
		double Value
		{
			get;
			set;
		}
	}

	// BoolAttribute ----------------------------------------------------------
	public interface IBoolAttribute : IAttribute
	{
		// public properties
		bool Value
		{
			get;
			set;
		}
	}

	// NotDefinedAttribute ----------------------------------------------------
	public interface INotDefinedAttribute : IAttribute
	{
		// public properties
		string Value
		{
			get;
			set;
		}
	}

	// FileAttribute ----------------------------------------------------------
	public interface IFileAttribute : IAttribute
	{
		// public properties
		string Value
		{
			get;
			set;
		}
	}

	// FormulaAttribute -------------------------------------------------------
	public interface IFormulaAttribute : IAttribute
	{
		// public properties
		string Value
		{
			get;
			set;
		}
		bool CompareFormulasUsingParser(IFormulaAttribute formulaAttribute);
	}

	// DllAttribute -----------------------------------------------------------
	public interface IDllAttribute : IAttribute
	{
		// public properties
		string Value
		{
			// Value and Values are both settable, while PossibleValues and HasMultiSelection are
			// read-only.
			get;
			set;
		}
		IEnumerable<string> Values
		{
			get;
			set;
		}
		IEnumerable<string> PossibleValues
		{
			get;
		}
		bool HasMultiSelection
		{
			get;
		}
	}

	// DateAttribute ----------------------------------------------------------
	public interface IDateAttribute : IAttribute
	{
		// public properties
		string Value
		{
			// The date is held as a string, not a DateTime.
			get;
			set;
		}
	}

	// AutoIndexAttribute -----------------------------------------------------
	public interface IAutoIndexAttribute : IAttribute
	{
		// public properties
		uint Value
		{
			// A read-only uint, like IIndexAttribute.Value.
			get;
		}
	}

	///////////////////////////////////////////////////////////////////////

	public interface IDocumentChange
	{
		// public properties
		uint Id
		{
			get;
		}

		/// <summary>
		/// DateTime here is a string, and the property shares its name with the System.DateTime
		/// type.
		/// </summary>
		string DateTime
		{
			get;
		}

		DocumentChangeType Type
		{
			get;
		}

		string ResolvedText
		{
			get;
		}

		/// <summary>
		/// TextId is a uint, kept beside ResolvedText and FillingWords.
		/// </summary>
		uint TextId
		{
			get;
		}

		IEnumerable<string> FillingWords
		{
			get;
		}

		IDocumentChangeSource Source
		{
			get;
		}
	}

	/// <summary>
	/// Marker interface with no members. Details are read by casting to one of the five derived
	/// interfaces below; all of them except the NLS-text one carry an OrgXPath.
	/// </summary>
	public interface IDocumentChangeSource
	{
	}
	
	public interface IDocumentChangeSourceMetaDataItem : IDocumentChangeSource
	{
		// public properties
		string OrgXPath
		{
			get;
		}
		string Name
		{
			get;
		}
		string Origin
		{
			get;
		}
		string ItemName
		{
			get;
		}
	}

	public interface IDocumentChangeSourceMetaData : IDocumentChangeSource
	{
		// public properties
		string OrgXPath
		{
			get;
		}
		string Name
		{
			get;
		}
		string Origin
		{
			get;
		}
	}

	public interface IDocumentChangeSourceNlsText : IDocumentChangeSource
	{
		// public properties
		string Id
		{
			get;
		}
	}

	public interface IDocumentChangeSourceElement : IDocumentChangeSource
	{
		// public properties
		string OrgXPath
		{
			get;
		}
	}

	public interface IDocumentChangeSourceAttribute : IDocumentChangeSource
	{
		// public properties
		string OrgXPath
		{
			get;
		}
		string Name
		{
			get;
		}
	}

	///////////////////////////////////////////////////////////////////////

	public interface IRecordingSet
	{
		/// <summary>
		/// Start, Stop, Clear and Play take no arguments and return nothing.
		/// </summary>
		void Start();
		void Stop();
		void Clear();
		void Play();
		
		/// <summary>
		/// Filename has only a setter, so it cannot be read back through this interface.
		/// </summary>
		string Filename
		{
			set;
		}
		
		void WriteFile();
		void ReadFile();
		void RemoveFile();
	}

	///////////////////////////////////////////////////////////////////////
	public interface IDocumentPart
	{
		/// <summary>
		/// Create takes XML text, and ToXml returns XML text.
		/// </summary>
		void Create(string xmlString);
		string ToXml();
	}

	public interface IDocumentComment
	{
		// public properties
		uint Id
		{
			get;
		}

		IEnumerable<uint> ChangeIds
		{
			get;
		}

		string User
		{
			get;
		}

		string Text
		{
			get;
		}

		/// <summary>
		/// The creation and modification times are strings.
		/// </summary>
		string CreatedDateTime
		{
			get;
		}

		string ModifiedDateTime
		{
			get;
		}

		void AddDocumentChangeIds(IEnumerable<uint> changeIds);
	}
}
