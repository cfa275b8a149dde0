/*
 * Holds a managed snapshot of one native configuration error as an IConfigError. The constructor
 * reads every field from the native CfgError once and maps its category; afterwards the object
 * never touches native memory again and all properties only return the stored values. ToString
 * gives just the resolved text, while ToInternalString formats category, text, id, file, function
 * and line for diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Module1 = global::DotNetWrapper.Module1;

using HgError = MiveTra.RenneTo.Config.Library.IError;
using HgId = MiveTra.RenneTo.Config.Library.Id;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class LibraryError : IConfigError, IDisposable
	{
		private ErrorCategory _errorCategory;
		private uint _id;
		private bool _isUserMessage;
		private string _function;
		private string _file;
		private uint _line;
		private string _rawText;
		private string _resolvedText;
		private List<string> _fillingWords;

		private LibraryError()
        {
        }

		/// <summary>
		/// Copies the values of an engine error, so the wrapper outlives the native error.
		/// </summary>
		internal unsafe LibraryError(HgError* error)
		{
			var e = Library.Native.Target<Library.CfgError>(error);
			_errorCategory = unmanagedErrorCategoryToManagedErrorCategory(e.Category);
			_id = e.Id;
			_isUserMessage = e.UserMessage;
			_function = e.Function;
			_file = e.File;
			_line = e.Line;
			_rawText = e.RawText;
			_resolvedText = e.ResolvedText;
			// The filling words are copied into a new list, so later changes to the native
			// collection do not reach this object.
			_fillingWords = new List<string>(e.FillingWords);
		}

        private void
		ReleaseManagedResources()
        {
        }

		#region Properties
		public virtual ErrorCategory ErrorCategory
		{
			get { return _errorCategory; }
		}

		public virtual uint Id
		{
			get { return _id; }
		}

		public virtual bool UserMessage
		{
			get { return _isUserMessage; }
		}

		public virtual string RawText
		{
			get { return _rawText; }
		}

		public virtual string ResolvedText
		{
			get { return _resolvedText; }
		}

		public virtual IEnumerable<string> FillingWords
		{
			get { return _fillingWords; }
		}

		public virtual string Function
		{
			get { return _function; }
		}

		public virtual string File
		{
			get { return _file; }
		}

		public virtual uint Line
		{
			get { return _line; }
		}
		#endregion

		#region Methods
		public override System.String
		ToString()
		{
			// Concatenating with an empty string turns a null resolved text into "" instead of
			// returning null.
			return ""+_resolvedText;
		}

		public virtual String
		ToInternalString 
		{
			get
			{
				// Each entry ends in a newline, and null strings appear as an empty value after
				// the label; for example, an id of 7 and no file give the lines "Id: 7" and "File:
				// ". Raw text, the user-message flag and filling words are not included.
				String str = "";
				
				str += "Type: " + _errorCategory.ToString() + "\n";
				str += "ResolvedText: " + _resolvedText + "\n";
				str += "Id: " + _id + "\n";
				str += "File: " + _file + "\n";
				str += "Function: " + _function + "\n";
				str += "Line: " + _line + "\n";
				
				return str;
			}
		}
		#endregion

		/// convert the C++ ErrorCategory to C# equivalent
		private ErrorCategory unmanagedErrorCategoryToManagedErrorCategory(HgError.ErrorCategory errorCategory)
		{
			switch(errorCategory)
			{
			case HgError.ErrorCategory.Error:
				return ErrorCategory.Error;
			case HgError.ErrorCategory.RuntimeError:
				return ErrorCategory.RuntimeError;
				
			/* C/C++ do not make distinction between runtime and non-runtime errors, C# does. We'll 
				distinct RuntimeError from "all the rest", i.e. Error */
			case HgError.ErrorCategory.Warning:
			case HgError.ErrorCategory.Info:
			case HgError.ErrorCategory.Debug:
			// Warning, Info, Debug and any category value not listed here all map to Error, so
			// only RuntimeError survives as a distinct managed category.
			default:
				return ErrorCategory.Error;
			}
		}		

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Dispose the Object, make sure it is destructed
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
