/*
 * Builds a tree of Node objects from the token list and collects the names of the variables it
 * meets. Parse runs the lexer, then descends through one method per precedence level, each calling
 * the next tighter level for its operands. ParsePrimary sits at the bottom and handles constants,
 * parentheses, if, switch, function calls and variables. _Position is the shared cursor into the
 * tokens and is only advanced past tokens a method has accepted, while _Result gathers variable
 * names as they appear. Arguments and branches are separated by ';', and any token the grammar
 * cannot take throws FormulaException at that token's position.
 */
using System;
using System.Collections.Generic;

namespace Fentavan.SParser
{
    ///<summary> Node types (same numbers as MiveTra.Base.Parser.DesignatedTokenType). </summary>
    internal static class NodeType
    {
        public const int VariableName = 0;
        public const int FunctionName = 1;
        public const int ConstantNumber = 2;
        public const int ConstantString = 3;
        public const int ConstantEscapedString = 4;
        public const int LogicAnd = 5;
        public const int LogicOr = 6;
        public const int LogicXor = 7;
        public const int LogicNot = 8;
        public const int BranchIf = 9;
        public const int BranchSwitch = 10;
        public const int BranchCase = 11;
        public const int BranchDefault = 12;
        public const int BranchInterval = 13;
        public const int OperatorPlus = 14;
        public const int OperatorMinus = 15;
        public const int OperatorMultiplication = 16;
        public const int OperatorDivision = 17;
        public const int OperatorPower = 18;
        public const int StringOperatorAnd = 19;
        public const int SignPlus = 20;
        public const int SignMinus = 21;
        public const int ComparisonGreater = 22;
        public const int ComparisonGreaterOrEqual = 23;
        public const int ComparisonLess = 24;
        public const int ComparisonLessOrEqual = 25;
        public const int ComparisonEqual = 26;
        public const int ComparisonUnequal = 27;
    }

    ///<summary> A node of the parsed formula. Parsed formulas are cached and shared, so a node holds no results. </summary>
    internal class Node
    {
        /// <summary>
        /// One of the NodeType codes.
        /// </summary>
        public int Type;
        /// <summary>
        /// The token's text as written, such as 'AND', '&gt;=' or a quoted string with its quotes;
        /// it is not normalized.
        /// </summary>
        public string Name;
        /// <summary>
        /// The token's parsed Value, set only for the three constant types.
        /// </summary>
        public object Constant;
        /// <summary>
        /// Operands in order: left then right for binary operators, and a single child for signs
        /// and not.
        /// </summary>
        public Node[] Children = new Node[0];
    }

    ///<summary> A parsed formula: its tree and the names of its variables (first use order, no duplicates). </summary>
    internal class ParsedFormula
    {
        public Node Root;
        public List<string> VarNames = new List<string>();
    }

    ///<summary>
    /// Recursive descent parser. Precedence from low to high: or xor | and | not | comparisons |
    /// &amp; | + - | * / | sign | ^ (right associative).
    ///</summary>
    internal class FormulaParser
    {
        /// <summary>
        /// Maps lowercased operator text to its node type. ParseBinary looks up every operator it
        /// accepts in this map, so a new binary operator also needs an entry here.
        /// </summary>
        private static readonly Dictionary<string, int> _Operators = new Dictionary<string, int>
            {
                { "+", NodeType.OperatorPlus }, { "-", NodeType.OperatorMinus },
                { "*", NodeType.OperatorMultiplication }, { "/", NodeType.OperatorDivision },
                { "^", NodeType.OperatorPower }, { "&", NodeType.StringOperatorAnd },
                { ">", NodeType.ComparisonGreater }, { ">=", NodeType.ComparisonGreaterOrEqual },
                { "<", NodeType.ComparisonLess }, { "<=", NodeType.ComparisonLessOrEqual },
                { "=", NodeType.ComparisonEqual }, { "<>", NodeType.ComparisonUnequal },
                { "and", NodeType.LogicAnd }, { "or", NodeType.LogicOr }, { "xor", NodeType.LogicXor }
            };

        /// <summary>
        /// Words that can never be used as a variable or function name, compared ignoring case.
        /// </summary>
        private static readonly HashSet<string> _Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "and", "or", "xor", "not", "if", "switch", "case", "default", "interval"
            };

        private readonly List<Token> _Tokens;
        private readonly ParsedFormula _Result = new ParsedFormula();
        /// <summary>
        /// Index of the current token. It cannot run past the list, because only the final Expect
        /// consumes the End token.
        /// </summary>
        private int _Position;

        private FormulaParser(List<Token> tokens)
        {
            _Tokens = tokens;
        }

        ///<summary> Parses a formula; returns null when it holds no tokens, throws FormulaException on a syntax error. </summary>
        public static ParsedFormula Parse(string formula, int tabSize)
        {
            FormulaParser lParser = new FormulaParser(new FormulaLexer(formula, tabSize).Tokenize());
            // An empty or whitespace-only formula yields no tree.
            if (lParser.Current.Kind == TokenKind.End)
            {
                return null;
            }
            lParser._Result.Root = lParser.ParseOr();
            // Rejects leftover tokens: '1 2' stops after the 1 and fails here with 'expected end
            // of formula'.
            lParser.Expect(TokenKind.End, null, "end of formula");
            return lParser._Result;
        }

        private Token Current
        {
            get { return _Tokens[_Position]; }
        }

        private bool IsOperator(params string[] operators)
        {
            // Identifier tokens are accepted too, so word operators such as 'and' or 'NOT' match;
            // the comparison ignores case.
            if (Current.Kind != TokenKind.Operator && Current.Kind != TokenKind.Identifier)
            {
                return false;
            }
            return Array.Exists(operators, x => string.Equals(x, Current.Text, StringComparison.OrdinalIgnoreCase));
        }

        private Token Expect(TokenKind kind, string text, string expected)
        {
            Token lToken = Current;
            // A null text accepts any token of that kind; otherwise the text must also match,
            // ignoring case.
            if (lToken.Kind != kind || (text != null && !string.Equals(text, lToken.Text, StringComparison.OrdinalIgnoreCase)))
            {
                throw new FormulaException(Status.MismatchedToken, "expected " + expected, lToken.Line, lToken.Column, lToken.Length);
            }
            _Position++;
            return lToken;
        }

        private static Node MakeNode(int type, Token token, params Node[] children)
        {
            return new Node { Type = type, Name = token.Text, Children = children };
        }

        private Node ParseBinary(Func<Node> next, params string[] operators)
        {
            Node lLeft = next();
            // The loop builds left-associative trees: '1-2-3' becomes Minus(Minus(1;2);3).
            while (IsOperator(operators))
            {
                Token lToken = Current;
                _Position++;
                // Lowercasing turns 'XOR' into the 'xor' key.
                lLeft = MakeNode(_Operators[lToken.Text.ToLowerInvariant()], lToken, lLeft, next());
            }
            return lLeft;
        }

        private Node ParseOr()
        {
            // or and xor share one level, so 'a or b xor c' gives Xor(Or(a;b);c).
            return ParseBinary(ParseAnd, "or", "xor");
        }

        private Node ParseAnd()
        {
            return ParseBinary(ParseNot, "and");
        }

        private Node ParseNot()
        {
            // The recursion allows 'not not a'. Because not binds looser than comparisons, 'not a
            // = b' negates the whole comparison.
            if (IsOperator("not"))
            {
                Token lToken = Current;
                _Position++;
                return MakeNode(NodeType.LogicNot, lToken, ParseNot());
            }
            return ParseComparison();
        }

        private Node ParseComparison()
        {
            // Comparisons chain from left to right: '1<2<3' compares the result of 1<2 with 3.
            return ParseBinary(ParseConcatenation, ">", ">=", "<", "<=", "=", "<>");
        }

        private Node ParseConcatenation()
        {
            return ParseBinary(ParseAdditive, "&");
        }

        private Node ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, "+", "-");
        }

        private Node ParseMultiplicative()
        {
            return ParseBinary(ParseSign, "*", "/");
        }

        private Node ParseSign()
        {
            // Signs sit below ^, so '-2^2' becomes SignMinus(Power(2;2)), and repeated signs such
            // as '--x' nest.
            if (IsOperator("+", "-"))
            {
                Token lToken = Current;
                _Position++;
                return MakeNode(lToken.Text == "+" ? NodeType.SignPlus : NodeType.SignMinus, lToken, ParseSign());
            }
            return ParsePower();
        }

        private Node ParsePower()
        {
            Node lBase = ParsePrimary();
            if (IsOperator("^"))
            {
                Token lToken = Current;
                _Position++;
                // The exponent is parsed by ParseSign, which accepts '2^-3' and makes ^ right
                // associative: '2^3^2' becomes Power(2;Power(3;2)).
                return MakeNode(NodeType.OperatorPower, lToken, lBase, ParseSign());
            }
            return lBase;
        }

        private Node ParsePrimary()
        {
            Token lToken = Current;
            switch (lToken.Kind)
            {
                case TokenKind.Number:
                case TokenKind.String:
                case TokenKind.EscapedString:
                    _Position++;
                    Node lConstant = MakeNode(lToken.Kind == TokenKind.Number ? NodeType.ConstantNumber
                        : lToken.Kind == TokenKind.String ? NodeType.ConstantString : NodeType.ConstantEscapedString, lToken);
                    lConstant.Constant = lToken.Value;
                    return lConstant;
                case TokenKind.LeftParen:
                    _Position++;
                    Node lInner = ParseOr();
                    Expect(TokenKind.RightParen, null, "')'");
                    return lInner;
                case TokenKind.Identifier:
                    // if and switch are checked before the keyword test, because both are also in
                    // _Keywords.
                    if (string.Equals(lToken.Text, "if", StringComparison.OrdinalIgnoreCase))
                    {
                        return ParseIf();
                    }
                    if (string.Equals(lToken.Text, "switch", StringComparison.OrdinalIgnoreCase))
                    {
                        return ParseSwitch();
                    }
                    // Any other keyword cannot start an operand and falls through to the
                    // 'unexpected token' error.
                    if (_Keywords.Contains(lToken.Text))
                    {
                        break;
                    }
                    _Position++;
                    // An identifier directly followed by '(' is a function call; any other
                    // identifier is a variable.
                    if (Current.Kind == TokenKind.LeftParen)
                    {
                        return ParseFunction(lToken);
                    }
                    // Each name is recorded once, in order of first use. List.Contains compares
                    // case-sensitively, so 'X' and 'x' are listed separately.
                    if (!_Result.VarNames.Contains(lToken.Text))
                    {
                        _Result.VarNames.Add(lToken.Text);
                    }
                    return MakeNode(NodeType.VariableName, lToken);
                case TokenKind.End:
                    // Reaching the end here means an operand is missing, as in '1+'; the error has
                    // length 0.
                    throw new FormulaException(Status.NoViableAltEndOfFile, "unexpected end of formula", lToken.Line, lToken.Column, 0);
            }
            throw new FormulaException(Status.NoViableAlt, "unexpected token", lToken.Line, lToken.Column, lToken.Length);
        }

        private Node ParseFunction(Token name)
        {
            List<Node> lArguments = new List<Node>();
            // Skips the '(' that ParsePrimary saw.
            _Position++;
            // 'f()' gives a node with no children; otherwise each argument is a full expression
            // and arguments are separated by ';'.
            if (Current.Kind != TokenKind.RightParen)
            {
                lArguments.Add(ParseOr());
                while (Current.Kind == TokenKind.Separator)
                {
                    _Position++;
                    lArguments.Add(ParseOr());
                }
            }
            Expect(TokenKind.RightParen, null, "';' or ')'");
            return MakeNode(NodeType.FunctionName, name, lArguments.ToArray());
        }

        private Node ParseIf()
        {
            Token lToken = Current;
            _Position++;
            Expect(TokenKind.LeftParen, null, "'('");
            Node lCondition = ParseOr();
            Expect(TokenKind.Separator, null, "';'");
            Node lThen = ParseOr();
            Expect(TokenKind.Separator, null, "';'");
            Node lElse = ParseOr();
            Expect(TokenKind.RightParen, null, "')'");
            // Always has three children: the condition, the then-value and the else-value.
            return MakeNode(NodeType.BranchIf, lToken, lCondition, lThen, lElse);
        }

        private Node ParseSwitch()
        {
            Token lToken = Current;
            _Position++;
            Expect(TokenKind.LeftParen, null, "'('");
            // The first child is the value being switched on.
            List<Node> lChildren = new List<Node> { ParseOr() };
            while (Current.Kind == TokenKind.Separator)
            {
                _Position++;
                Token lLabel = Current;
                // default(result) must come last: the loop ends after it, so anything other than
                // ')' after it fails.
                if (IsOperator("default"))
                {
                    _Position++;
                    Expect(TokenKind.LeftParen, null, "'('");
                    lChildren.Add(MakeNode(NodeType.BranchDefault, lLabel, ParseOr()));
                    Expect(TokenKind.RightParen, null, "')'");
                    break;
                }
                // Each case has the form 'case(match; result)'. The Case node keeps the label
                // token and holds the match and the result as its children.
                Expect(TokenKind.Identifier, "case", "'case' or 'default'");
                Expect(TokenKind.LeftParen, null, "'('");
                Node lMatch;
                // Using interval(low; high) as the match gives an Interval node with the two
                // bounds as its children.
                if (IsOperator("interval"))
                {
                    Token lInterval = Current;
                    _Position++;
                    Expect(TokenKind.LeftParen, null, "'('");
                    Node lLow = ParseOr();
                    Expect(TokenKind.Separator, null, "';'");
                    lMatch = MakeNode(NodeType.BranchInterval, lInterval, lLow, ParseOr());
                    Expect(TokenKind.RightParen, null, "')'");
                }
                else
                {
                    lMatch = ParseOr();
                }
                Expect(TokenKind.Separator, null, "';'");
                lChildren.Add(MakeNode(NodeType.BranchCase, lLabel, lMatch, ParseOr()));
                Expect(TokenKind.RightParen, null, "')'");
            }
            Expect(TokenKind.RightParen, null, "')'");
            // Children are the selector, then the Case nodes in order, then at most one Default
            // node; 'switch(x)' alone has only the selector. For example switch(x; case(1; 'a');
            // default('b')) yields three children.
            return MakeNode(NodeType.BranchSwitch, lToken, lChildren.ToArray());
        }
    }
}
