// Stand-in for NHunspell's Hyphen class (the NHunspell package wraps the native libhyphen).
// It reads a libhyphen ".dic" file and hyphenates with Liang's pattern algorithm in managed code:
//   - first line: the character set of the file (e.g. "ISO8859-1", "UTF-8");
//   - lines starting with '#' or '%' and empty lines are skipped;
//   - LEFTHYPHENMIN / RIGHTHYPHENMIN n (default 2 / 2), COMPOUNDLEFTHYPHENMIN / COMPOUNDRIGHTHYPHENMIN n,
//     NOHYPHEN chars (comma separated; no break next to them);
//   - NEXTLEVEL starts a second pattern level: the first level then marks compound boundaries and the
//     second level hyphenates each part;
//   - any other line is a pattern: letters with digits between them, '.' marks the word edge; odd
//     values allow a break.
namespace NHunspell
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Hyphenation by the patterns of a libhyphen dictionary.
    /// </summary>
    public class Hyphen : IDisposable
    {
        private readonly List<Dictionary<string, byte[]>> _Levels = new List<Dictionary<string, byte[]>>();
        private readonly List<int> _MaxPatternLength = new List<int>();
        private readonly List<string> _NoHyphen = new List<string>();
        private int _LeftHyphenMin = 2;
        private int _RightHyphenMin = 2;
        private int _CompoundLeftHyphenMin = 2;
        private int _CompoundRightHyphenMin = 2;

        /// <summary>
        /// Loads the dictionary from the bytes of a libhyphen .dic file.
        /// </summary>
        public Hyphen(byte[] dictFileData)
        {
            if (dictFileData == null)
            {
                throw new ArgumentNullException("dictFileData");
            }
            Load(dictFileData);
        }

        private static Encoding GetEncoding(string charset)
        {
            string name = charset.Trim().ToUpperInvariant();
            if (name.StartsWith("ISO8859", StringComparison.Ordinal))
            {
                name = "ISO-8859" + name.Substring(7);
            }
            return Encoding.GetEncoding(name);
        }

        private void Load(byte[] data)
        {
            int firstLineEnd = Array.IndexOf(data, (byte)'\n');
            string charset = Encoding.ASCII.GetString(data, 0, firstLineEnd < 0 ? data.Length : firstLineEnd);
            Encoding encoding = GetEncoding(charset);
            int start = firstLineEnd < 0 ? data.Length : firstLineEnd + 1;
            string text = encoding.GetString(data, start, data.Length - start);

            var level = new Dictionary<string, byte[]>(StringComparer.Ordinal);
            int maxLength = 0;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == '%')
                {
                    continue;
                }
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (parts[0])
                {
                    case "LEFTHYPHENMIN":
                        _LeftHyphenMin = ParseNumber(parts, _LeftHyphenMin);
                        continue;
                    case "RIGHTHYPHENMIN":
                        _RightHyphenMin = ParseNumber(parts, _RightHyphenMin);
                        continue;
                    case "COMPOUNDLEFTHYPHENMIN":
                        _CompoundLeftHyphenMin = ParseNumber(parts, _CompoundLeftHyphenMin);
                        continue;
                    case "COMPOUNDRIGHTHYPHENMIN":
                        _CompoundRightHyphenMin = ParseNumber(parts, _CompoundRightHyphenMin);
                        continue;
                    case "NOHYPHEN":
                        if (parts.Length > 1)
                        {
                            _NoHyphen.AddRange(parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        continue;
                    case "NEXTLEVEL":
                        _Levels.Add(level);
                        _MaxPatternLength.Add(maxLength);
                        level = new Dictionary<string, byte[]>(StringComparer.Ordinal);
                        maxLength = 0;
                        continue;
                }
                AddPattern(level, parts[0], ref maxLength);
            }
            _Levels.Add(level);
            _MaxPatternLength.Add(maxLength);
        }

        private static int ParseNumber(string[] parts, int defaultValue)
        {
            int value;
            if (parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        private static void AddPattern(Dictionary<string, byte[]> level, string pattern, ref int maxLength)
        {
            var letters = new StringBuilder();
            var values = new List<byte> { 0 };
            foreach (char c in pattern)
            {
                if (c >= '0' && c <= '9')
                {
                    values[values.Count - 1] = (byte)(c - '0');
                }
                else
                {
                    letters.Append(char.ToLowerInvariant(c));
                    values.Add(0);
                }
            }
            string key = letters.ToString();
            byte[] existing;
            if (level.TryGetValue(key, out existing))
            {
                // a pattern given twice keeps the higher value at each position
                for (int i = 0; i < existing.Length; i++)
                {
                    existing[i] = Math.Max(existing[i], values[i]);
                }
                return;
            }
            level[key] = values.ToArray();
            maxLength = Math.Max(maxLength, key.Length);
        }

        /// <summary>
        /// Hyphenates a word. Leading and trailing characters that are no letters stay unchanged and
        /// get no break.
        /// </summary>
        /// <returns>the result with '=' at each break point</returns>
        public HyphenResult Hyphenate(string word)
        {
            int first = 0;
            while (first < word.Length && !char.IsLetter(word[first]))
            {
                first++;
            }
            int last = word.Length - 1;
            while (last >= first && !char.IsLetter(word[last]))
            {
                last--;
            }
            if (last < first)
            {
                return new HyphenResult(word);
            }
            string core = word.Substring(first, last - first + 1);
            bool[] breaks = GetBreaks(core.ToLowerInvariant());

            var result = new StringBuilder(word.Length + 8);
            result.Append(word, 0, first);
            for (int i = 0; i < core.Length; i++)
            {
                result.Append(core[i]);
                if (breaks[i])
                {
                    result.Append('=');
                }
            }
            result.Append(word, last + 1, word.Length - last - 1);
            return new HyphenResult(result.ToString());
        }

        /// <summary>
        /// breaks[i] is true where a break may follow the character i.
        /// </summary>
        private bool[] GetBreaks(string word)
        {
            var breaks = new bool[word.Length];
            if (_Levels.Count == 1)
            {
                byte[] values = Match(0, word);
                for (int i = _LeftHyphenMin - 1; i < word.Length - _RightHyphenMin; i++)
                {
                    breaks[i] = i >= 0 && (values[i + 1] & 1) == 1;
                }
            }
            else
            {
                // the first level gives the compound boundaries, the second hyphenates each part
                byte[] compound = Match(0, word);
                int begin = 0;
                for (int i = 0; i <= word.Length - 1; i++)
                {
                    bool isBoundary = i < word.Length - 1 && (compound[i + 1] & 1) == 1
                                      && i >= _LeftHyphenMin - 1 && i < word.Length - _RightHyphenMin;
                    if (isBoundary || i == word.Length - 1)
                    {
                        HyphenatePart(word, begin, i, breaks);
                        if (isBoundary)
                        {
                            breaks[i] = true;
                        }
                        begin = i + 1;
                    }
                }
            }
            for (int i = 0; i < word.Length - 1; i++)
            {
                if (breaks[i] && (IsNoHyphen(word[i]) || IsNoHyphen(word[i + 1])))
                {
                    breaks[i] = false;
                }
            }
            return breaks;
        }

        private void HyphenatePart(string word, int begin, int end, bool[] breaks)
        {
            string part = word.Substring(begin, end - begin + 1);
            byte[] values = Match(_Levels.Count - 1, part);
            int left = begin == 0 ? _LeftHyphenMin : _CompoundLeftHyphenMin;
            int right = end == word.Length - 1 ? _RightHyphenMin : _CompoundRightHyphenMin;
            for (int i = Math.Max(left - 1, 0); i < part.Length - right; i++)
            {
                if ((values[i + 1] & 1) == 1)
                {
                    breaks[begin + i] = true;
                }
            }
        }

        private bool IsNoHyphen(char c)
        {
            foreach (string s in _NoHyphen)
            {
                if (s.IndexOf(c) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Liang's algorithm: values[k] is the highest value any pattern puts before character k of
        /// the word (k = word.Length: after the last character).
        /// </summary>
        private byte[] Match(int levelIndex, string word)
        {
            Dictionary<string, byte[]> level = _Levels[levelIndex];
            int maxLength = _MaxPatternLength[levelIndex];
            string dotted = "." + word + ".";
            var dottedValues = new byte[dotted.Length + 1];
            for (int start = 0; start < dotted.Length; start++)
            {
                for (int length = 1; length <= maxLength && start + length <= dotted.Length; length++)
                {
                    byte[] values;
                    if (level.TryGetValue(dotted.Substring(start, length), out values))
                    {
                        for (int k = 0; k < values.Length; k++)
                        {
                            if (values[k] > dottedValues[start + k])
                            {
                                dottedValues[start + k] = values[k];
                            }
                        }
                    }
                }
            }
            // drop the leading dot: value before word character k is dottedValues[k + 1]
            var result = new byte[word.Length + 1];
            Array.Copy(dottedValues, 1, result, 0, word.Length + 1);
            return result;
        }

        /// <summary>
        /// Releases the patterns.
        /// </summary>
        public void Dispose()
        {
            _Levels.Clear();
        }
    }
}
