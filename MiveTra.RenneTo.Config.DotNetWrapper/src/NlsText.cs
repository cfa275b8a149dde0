/*
 * Wraps a native localized text pointer and forwards each member to the CfgNlsText that
 * Native.Target resolves from it. Reads come straight from that target. Text edits go through the
 * manager's SetText, using the owning Nls's actual language when none is given. Translate is set
 * directly on the target, and the manager is flagged as changed.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Module1 = global::DotNetWrapper.Module1;

using HgError = MiveTra.RenneTo.Config.Library.IError;
using HgId = MiveTra.RenneTo.Config.Library.Id;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{   
    /// <summary>
    /// Wraps a native localized text pointer. Dispose(bool) is empty, so disposing leaves the
    /// native object untouched.
    /// </summary>
    internal class NlsText : INlsText, IDisposable
    {
        private unsafe Library.INlsText* _nlsTextRef;

		private NlsText()
        {
        }
                
        /// <summary>
        /// The pointer is stored without a null check.
        /// </summary>
        public unsafe NlsText(Library.INlsText* nlsTextRef) 
        {
            _nlsTextRef = nlsTextRef;
        }

        private void
		ReleaseManagedResources()
        {
        }

        public unsafe Library.INlsText* GetNlsTextRef() { return _nlsTextRef; }

        private CfgNlsText X
        {
            // No target is cached: each use of X resolves the stored pointer again, so one member
            // that uses X several times resolves it several times.
            get { unsafe { return Native.Target<CfgNlsText>(_nlsTextRef); } }
        }

        public string Id
        {
            get { return X.Id; }
        }

        public string Text
        {
            get { return X.Text; }
            // The language is read when the setter runs, so a later language switch does not
            // affect text already written.
            set { SetText(X.Nls.ActualLanguage, value); }
        }

        public string GetText(string language)
        {
            return X.Get(language);
        }

        public void SetText(string language, string text)
        {
            // The edit is handed to the manager with the owning Nls, the target and its Id, and is
            // not assigned on the target directly.
            X.Mgr.SetText(X.Nls, X, language, X.Id, text);
        }

        public void SetText(string text)
        {
            SetText(X.Nls.ActualLanguage, text);
        }

        public string Note
        {
            get { return X.Note; }
        }

        public bool Translate
        {
            get { return X.Translate; }
            // Unlike the text setters, this writes the target directly and then sets Mgr.Changed
            // itself.
            set { X.Translate = value;
                X.Mgr.Changed = true; }
        }

        public INls Nls
        {
            get { return Wrap.Nls(X.Nls); }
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
