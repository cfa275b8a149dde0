using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MiveTra.Connectors.Framework.Diagnose.Services {
  /// <summary>
  /// Caches localized texts per type, then per language, then per text id; language and text id
  /// keys ignore case.
  /// </summary>
  internal class TranslatorCache {
    private readonly DiagnoseServer _Server;
    private readonly MessageManager _MessageManager;
    private readonly Hashtable _AllKnownTexts = new Hashtable();

    public TranslatorCache(DiagnoseServer server, MessageManager messageManager) {
      this._Server = server;
      this._MessageManager = messageManager;
    }

    internal IList<string> GetTranslatedText(
      string language, LocalizedType typeToTranslate, IList<string> textIds) {
      List<string> result = new List<string>();
      for (int i = 0; i < textIds.Count; i++)
        result.Add(null);

      List<string> newTexts = new List<string>();
      bool[] missing = new bool[textIds.Count];
      Hashtable typeCol;
      // Each level is locked on its own, so callers asking for different types or languages do not
      // block each other.
      lock (_AllKnownTexts) {
        if (!_AllKnownTexts.ContainsKey(typeToTranslate)) {
          typeCol = new Hashtable(System.StringComparer.OrdinalIgnoreCase);
          _AllKnownTexts.Add(typeToTranslate, typeCol);
        }
        else
          typeCol = (Hashtable)_AllKnownTexts[typeToTranslate];
      }

      Hashtable langCol;
      lock (typeCol) {
        if (!typeCol.ContainsKey(language)) {
          langCol = new Hashtable(System.StringComparer.OrdinalIgnoreCase);
          typeCol.Add(language, langCol);
        }
        else
          langCol = (Hashtable)typeCol[language];
      }

      // Missing ids are collected in input order; the fill loop below depends on that same order.
      lock (langCol) {
        for (int i = 0; i < textIds.Count; i++) {
          if (langCol.ContainsKey(textIds[i]))
            result[i] = (string)langCol[textIds[i]];
          else {
            newTexts.Add(textIds[i]);
            missing[i] = true;
          }
        }
      }

      if (newTexts.Count > 0) {
        string hostLanguage =
          this._MessageManager.GetHostCultureAbbreviation(language);
        // The lock is released during the server call, so two callers may fetch the same ids at
        // once.
        // Without an answer from the application the ids themselves are shown, but not cached.
        var answer = _Server.OnGetLocalizedText(
          hostLanguage, typeToTranslate, newTexts.ToArray());
        var texts = (answer ?? newTexts.ToArray()).ToArray();
        int txt = 0;
        lock (langCol) {
          for (int i = 0; i < textIds.Count; i++) {
            // Marked slots are exactly the misses, in the order newTexts was built; e.g. ids [a,b,c]
            // with only b cached give newTexts [a,c], filled into slots 0 and 2.
            if (missing[i]) {
              result[i] = texts[txt];
              // Skips ids another caller already added, and duplicate ids in one request.
              if (answer != null && !langCol.ContainsKey(newTexts[txt]))
                langCol.Add(newTexts[txt], texts[txt]);

              txt++;
            }
          }
        }
      }

      return result;
    }
  }
}
