/*
 * Turns formula text into a flat list of tokens that always ends with one End token, giving each
 * token a line and column so errors can point into the text. Tokenize loops: it skips whitespace,
 * notes the position, picks a reader by the first character, then takes the token's Text as the
 * exact slice consumed. Every move through the text goes through Advance, which keeps _Index,
 * _Line and _Column in step. Numbers and strings also get a parsed Value. Malformed input throws
 * FormulaException at once, so no partial list is ever returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Fentavan.SParser
{
    internal enum TokenKind
    {
        Number,
        String,
        EscapedString,
        Identifier,
        Operator,
        LeftParen,
        RightParen,
        Separator,
        End
    }

    ///<summary> A token with its text as written and its position (line and column from 1). </summary>
    internal class Token
    {
        public TokenKind Kind;
        public string Text;
        /// <summary>
        /// Parsed content: a double for numbers, the text without quotes (with escapes resolved)
        /// for strings, and null for every other kind.
        /// </summary>
        public object Value;
        public int Line;
        public int Column;
        /// <summary>
        /// Count of characters in Text, so a tab inside a token counts as one even though it moves
        /// the column further.
        /// </summary>
        public int Length;
    }

    ///<summary>
    /// Splits a formula into tokens. A tab moves the column to the next multiple of the tab size plus one.
    ///</summary>
    internal class FormulaLexer
    {
        private readonly string _Text;
        private readonly int _TabSize;
        /// <summary>
        /// _Index is the next character to read; _Line and _Column give its position and only
        /// Advance changes them.
        /// </summary>
        private int _Index;
        private int _Line = 1;
        private int _Column = 1;

        public FormulaLexer(string text, int tabSize)
        {
            _Text = text;
            // A tab size below 1 is raised to 1, which keeps the division in Advance away from
            // zero.
            _TabSize = tabSize < 1 ? 1 : tabSize;
        }

        public List<Token> Tokenize()
        {
            List<Token> lTokens = new List<Token>();
            while (true)
            {
                SkipWhitespace();
                // The position is taken after whitespace is skipped, so it points at the token's
                // first character.
                Token lToken = new Token { Line = _Line, Column = _Column };
                int lStart = _Index;
                if (_Index >= _Text.Length)
                {
                    // The End token sits just after any trailing whitespace and has empty text and
                    // length 0.
                    lToken.Kind = TokenKind.End;
                    lToken.Text = string.Empty;
                    lTokens.Add(lToken);
                    return lTokens;
                }
                char lChar = _Text[_Index];
                // A dot starts a number only when a digit follows, so '.5' is a number while a
                // lone '.' falls through to ReadSymbol and is rejected.
                if (char.IsDigit(lChar) || (lChar == '.' && _Index + 1 < _Text.Length && char.IsDigit(_Text[_Index + 1])))
                {
                    ReadNumber(lToken);
                }
                else if (char.IsLetter(lChar) || lChar == '_')
                {
                    // Keywords and word operators such as 'and' are read here as identifiers too;
                    // the parser tells them apart by their text.
                    while (_Index < _Text.Length && (char.IsLetterOrDigit(_Text[_Index]) || _Text[_Index] == '_'))
                    {
                        Advance();
                    }
                    lToken.Kind = TokenKind.Identifier;
                }
                else if (lChar == '\'')
                {
                    ReadPlainString(lToken);
                }
                else if (lChar == '"')
                {
                    ReadEscapedString(lToken);
                }
                else
                {
                    ReadSymbol(lToken, lChar);
                }
                // Text is the raw slice for every kind, so for strings it still holds the quotes
                // and backslashes.
                lToken.Text = _Text.Substring(lStart, _Index - lStart);
                lToken.Length = lToken.Text.Length;
                lTokens.Add(lToken);
            }
        }

        private void SkipWhitespace()
        {
            while (_Index < _Text.Length && char.IsWhiteSpace(_Text[_Index]))
            {
                Advance();
            }
        }

        private void Advance()
        {
            char lChar = _Text[_Index++];
            if (lChar == '\t')
            {
                // Jumps to the next tab stop: with tab size 4, column 1 or 3 goes to 5 and column
                // 5 goes to 9.
                _Column = ((_Column - 1) / _TabSize + 1) * _TabSize + 1;
            }
            else if (lChar == '\n' || (lChar == '\r' && (_Index >= _Text.Length || _Text[_Index] != '\n')))
            {
                // A CR directly followed by LF changes nothing, so a CRLF pair counts as one line
                // break, while a lone CR or LF starts a new line.
                _Line++;
                _Column = 1;
            }
            else if (lChar != '\r')
            {
                _Column++;
            }
        }

        private FormulaException Mismatch(string expected)
        {
            // The error spans one character, or none when the text has already ended.
            int lLength = _Index < _Text.Length ? 1 : 0;
            return new FormulaException(Status.MismatchedChar, "expected " + expected, _Line, _Column, lLength);
        }

        private void ReadDigits()
        {
            // At least one digit is required here, so '1.' or '2e+' throws 'expected a digit'.
            if (_Index >= _Text.Length || !char.IsDigit(_Text[_Index]))
            {
                throw Mismatch("a digit");
            }
            while (_Index < _Text.Length && char.IsDigit(_Text[_Index]))
            {
                Advance();
            }
        }

        private void ReadNumber(Token token)
        {
            int lStart = _Index;
            // A number that starts with '.' has no integer part; Tokenize only sends it here when
            // a digit follows the dot.
            if (_Text[_Index] != '.')
            {
                ReadDigits();
            }
            if (_Index < _Text.Length && _Text[_Index] == '.')
            {
                Advance();
                ReadDigits();
            }
            if (_Index < _Text.Length && (_Text[_Index] == 'e' || _Text[_Index] == 'E'))
            {
                Advance();
                if (_Index < _Text.Length && (_Text[_Index] == '+' || _Text[_Index] == '-'))
                {
                    Advance();
                }
                ReadDigits();
            }
            token.Kind = TokenKind.Number;
            // The consumed slice holds only digits, at most one dot and an exponent, and the
            // invariant culture keeps '.' as the decimal point whatever the local settings are.
            token.Value = double.Parse(_Text.Substring(lStart, _Index - lStart), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private void ReadPlainString(Token token)
        {
            int lStart = _Index;
            Advance();
            // Single-quoted strings have no escapes: everything up to the next quote is taken as
            // it stands, so such a string cannot contain a single quote.
            while (_Index < _Text.Length && _Text[_Index] != '\'')
            {
                Advance();
            }
            if (_Index >= _Text.Length)
            {
                // The unclosed-string error spans from the opening quote to the end of the text.
                throw new FormulaException(Status.MismatchedChar, "string not closed", token.Line, token.Column, _Text.Length - lStart);
            }
            Advance();
            token.Kind = TokenKind.String;
            // Drops both quotes: for 'ab' starting at index 0, _Index ends at 4 and the value is
            // the 2 characters from index 1.
            token.Value = _Text.Substring(lStart + 1, _Index - lStart - 2);
        }

        private void ReadEscapedString(Token token)
        {
            int lStart = _Index;
            StringBuilder lValue = new StringBuilder();
            Advance();
            while (_Index < _Text.Length && _Text[_Index] != '"')
            {
                if (_Text[_Index] == '\\')
                {
                    if (_Index + 1 >= _Text.Length)
                    {
                        // A backslash as the last character ends the loop, and the check below
                        // then reports the string as not closed.
                        break;
                    }
                    int lLine = _Line;
                    int lColumn = _Column;
                    Advance();
                    // The position in the first table picks the character at the same position in
                    // the second, so backslash-n gives a newline and backslash-quote gives a
                    // double quote.
                    int lPos = "\\\"'ntr".IndexOf(_Text[_Index]);
                    if (lPos < 0)
                    {
                        // The error points at the backslash and covers it and the character after
                        // it.
                        throw new FormulaException(Status.MismatchedChar, "unknown escape sequence", lLine, lColumn, 2);
                    }
                    lValue.Append("\\\"'\n\t\r"[lPos]);
                }
                else
                {
                    lValue.Append(_Text[_Index]);
                }
                // Moves past the plain character or past the escape letter; the backslash itself
                // was passed above.
                Advance();
            }
            if (_Index >= _Text.Length)
            {
                throw new FormulaException(Status.MismatchedChar, "string not closed", token.Line, token.Column, _Text.Length - lStart);
            }
            Advance();
            token.Kind = TokenKind.EscapedString;
            token.Value = lValue.ToString();
        }

        private void ReadSymbol(Token token, char symbol)
        {
            switch (symbol)
            {
                case '(':
                    token.Kind = TokenKind.LeftParen;
                    break;
                case ')':
                    token.Kind = TokenKind.RightParen;
                    break;
                case ';':
                    token.Kind = TokenKind.Separator;
                    break;
                case '+':
                case '-':
                case '*':
                case '/':
                case '^':
                case '&':
                case '=':
                    token.Kind = TokenKind.Operator;
                    break;
                case '<':
                case '>':
                    token.Kind = TokenKind.Operator;
                    // Takes '<=', '>=' and '<>' as one token by consuming the first character here
                    // and the second at the end; '=<' and '><' stay two tokens.
                    if (_Index + 1 < _Text.Length && (_Text[_Index + 1] == '=' || (symbol == '<' && _Text[_Index + 1] == '>')))
                    {
                        Advance();
                    }
                    break;
                default:
                    // Any other character, including a lone dot, stops tokenizing.
                    throw new FormulaException(Status.NoViableAltForChar, "unexpected character", _Line, _Column, 1);
            }
            Advance();
        }
    }
}
