/*
 * Nls forwards everything to a CfgNls object that it looks up from the stored native pointer each
 * time a member is called. Language and text queries return wrapped or copied collections.
 * Removing a language also clears that language's values from every text. Text creation goes
 * through the manager's SetText and includes any text found under the given id.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region class Nls

    internal class Nls : INls, IDisposable
    {
        private unsafe Library.INls* _nlsRef;


        // constructor for a wrapper instance (only instantiable in assembly CConfig::DotNetWrapper)
        public unsafe Nls(Library.INls* nlsRef)
        {
            _nlsRef = nlsRef;
        } // constructor


        // different access to finalization disposal
        private CfgNls X
        {
            // The pointer is resolved again on every access and nothing is cached, so each member
            // works on whatever the pointer currently targets.
            get { unsafe { return Native.Target<CfgNls>(_nlsRef); } }
        }

        public string ActualLanguage
        {
            get { return X.ActualLanguage; }
            set { X.ActualLanguage = value; }
        }

        public string MainLanguage
        {
            get { return X.MainLanguage; }
            // Unlike ActualLanguage, which is assigned directly, the main language is set through
            // SetMainLanguage.
            set { X.SetMainLanguage(value); }
        }

        public System.Collections.Generic.IEnumerable<string> Languages
        {
            // Copying into a new list means callers who change the result do not change the
            // underlying language collection.
            get { return new System.Collections.Generic.List<string>(X.Languages); }
        }

        public System.Collections.Generic.IEnumerable<INlsText> NlsTexts
        {
            get { return Wrap.List(X.Texts, Wrap.NlsText); }
        }

        public void AddLanguage(string language)
        {
            X.AddLanguage(language);
        }

        public void RemoveLanguage(string language)
        {
            var nls = X;
            // The language is removed from the list first, and then from each text's Values. For
            // example, removing "de" leaves no text holding a "de" value.
            nls.Languages.Remove(language);
            foreach (var text in nls.Texts)
            {
                text.Values.Remove(language);
            }
        }

        public INlsText CreateNlsText(string language, string id, string sourceText)
        {
            // The result of Find(id) is passed to SetText together with the id, so the manager
            // also receives any text already stored under that id.
            return Wrap.NlsText(X.Mgr.SetText(X, X.Find(id), language, id, sourceText));
        }

        public INlsText CreateNlsText(string id, string sourceText)
        {
            return CreateNlsText(null, id, sourceText);
        }

        public INlsText CreateNlsText(string sourceText)
        {
            return CreateNlsText(null, null, sourceText);
        }

        public INlsText CreateNlsText()
        {
            // This overload uses an empty source text rather than null, while the language and id
            // stay null.
            return CreateNlsText(null, null, string.Empty);
        }

        public string Iso639_1ToIso639_2(string languageIso639_1)
        {
            return CfgNls.Iso639_1To2(languageIso639_1);
        }

        public string Iso639_2ToIso639_1(string languageIso639_2)
        {
            return CfgNls.Iso639_2To1(languageIso639_2);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        } // Dispose


        public void Dispose()
        {
            Dispose(true);
            // Dispose(bool) is empty, so calling Dispose only suppresses finalization and does not
            // release the native pointer.
            GC.SuppressFinalize(this);  // disable the destruction of C# objects, it needs to be done by hand
        } // Dispose

    } // class Nls

    #endregion
}
