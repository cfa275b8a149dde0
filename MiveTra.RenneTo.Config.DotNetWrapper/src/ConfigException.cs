using System;
using System.Collections.Generic;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Module1 = global::DotNetWrapper.Module1;

using HgError = MiveTra.RenneTo.Config.Library.IError;
using HgId = MiveTra.RenneTo.Config.Library.Id;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{  
	/// <summary>
	/// Exception base class.
	/// </summary>
	public abstract class ConfigException : Exception, IDisposable
	{
        /// <summary>
        /// Gets the <c>DocumentManager</c> of this configuration.
        /// </summary>
		abstract public IDocumentManager DocumentManager { get; }

		/// <summary>
		/// There are errors to query after an exception occurs in configuration context.
		///
		/// This exception type guarantees to return at least one error.
		/// </summary>
		abstract public System.Collections.Generic.IEnumerable<IConfigError> Errors { get; }

		/// <summary>
		/// Returns a errors as string instead of querying them step by step.
		/// </summary>
		abstract public new string ToString();
		
		/// <summary>
		/// Returns a message of exception. It depends on the type of exception how detailed this message is.
		/// Rather complex exceptions like <c>ConfigurationExecutionException</c> and <c>ConfigurationLanguageException</c>
		/// contain essential information not available by this <c>Message</c> property.
		/// 
		/// This property returns a string explaining the domain or less complex reason why the exception was thrown
		/// (if available).
		/// Example: If a <c>ConfigurationFileNotFoundException</c> because of an unknown
		///          loop language parser is thrown, the <c>Message</c> property will NOT return
		///          a message that the loop language parser can not parsed, instead it will
		///          return the reason why your language configuration file was not found.
		/// </summary>
		abstract public override string Message { get; }
		
		abstract public string InternalError { get; }

		private void
		ReleaseManagedResources()
		{
		}

		/// <summary>
		/// The constructor is internal, so only types in this assembly can derive, even though the
		/// class is public.
		/// </summary>
		internal ConfigException()
		{
		}

		/// <summary>
		/// Empty here. Dispose() still calls it with true, so overrides in deriving types run on
		/// explicit disposal.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Dispose the Object, make sure it is destructed
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This class declares no finalizer. SuppressFinalize also skips any finalizer a
			// deriving type adds once Dispose has run.
			GC.SuppressFinalize(this);
		}
	}
}
