// The engine's own formula tokenizer: formulas compare equal when their token sequences are equal.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>
    /// Stateless helper: Tokenize turns a formula into a token list or null, and Equal compares two
    /// formulas by those lists; CfgManager uses a non-null Tokenize result as its sole
    /// well-formedness test for formula values.
    /// </summary>
    internal static class CfgFormula
    {
        /// <summary>Tokens of a formula (numbers normalized, whitespace dropped), or null when it is not well-formed (unbalanced parentheses or quotes).</summary>
        public static List<string> Tokenize(string formula)
        {
            var tokens = new List<string>();
            int depth = 0;
            // A null formula is read as empty text, which yields an empty token list rather than
            // null.
            string text = formula ?? string.Empty;
            for (int i = 0; i < text.Length;)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                int start = i;
                // A number starts with a digit, or with a dot directly followed by a digit, so
                // ".5" is a number while a lone "." falls through to the single-character branch.
                if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    // The run takes digits, dots and e/E but no sign, so "1e-3" splits into "1e",
                    // "-" and "3".
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == 'e' || text[i] == 'E'))
                    {
                        i++;
                    }
                    double value;
                    string number = text.Substring(start, i - start);
                    // Parsable runs are rewritten in round-trip form, so "1.50" and "1.5" both
                    // become "1.5" and ".5" becomes "0.5"; an unparsable run such as "1.2.3" is
                    // kept as written.
                    tokens.Add(double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value.ToString("R", CultureInfo.InvariantCulture) : number);
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    // Identifiers may contain dots, so "a.b" is a single token.
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                    {
                        i++;
                    }
                    tokens.Add(text.Substring(start, i - start));
                }
                else if (c == '"' || c == '\'')
                {
                    // A literal runs to the next occurrence of the same quote character, with no
                    // escape handling; the token keeps both quotes and any inner whitespace.
                    int end = text.IndexOf(c, i + 1);
                    if (end < 0)
                    {
                        return null;
                    }
                    tokens.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else
                {
                    // Two-character operators are tried first so that "<=" is not split into "<"
                    // and "=".
                    string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "==" || two == "!=" || two == "&&" || two == "||" || two == "<>")
                    {
                        tokens.Add(two);
                        i += 2;
                        continue;
                    }
                    if (c == '(')
                    {
                        depth++;
                    }
                    else if (c == ')' && --depth < 0)
                    {
                        return null;
                    }
                    tokens.Add(c.ToString());
                    i++;
                }
            }
            // Parentheses still open at the end make the whole formula malformed.
            return depth == 0 ? tokens : null;
        }

        public static bool Equal(string a, string b)
        {
            var ta = Tokenize(a);
            var tb = Tokenize(b);
            if (ta == null || tb == null)
            {
                // Malformed formulas cannot be compared token by token; two are equal only when
                // both are malformed and their texts match after trimming, and a malformed one
                // never equals a well-formed one.
                return ta == null && tb == null && (a ?? string.Empty).Trim() == (b ?? string.Empty).Trim();
            }
            // The separator keeps token boundaries apart: "1 2" gives tokens "1","2" and "12"
            // gives "12", which would collide if joined with no separator.
            return string.Join("\u0001", ta) == string.Join("\u0001", tb);
        }
    }
}
