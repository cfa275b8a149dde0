using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.Parser.Wrapper;

namespace Fentavan.SParser
{
    ///<summary>
    /// The managed formula engine behind SParser: parse cache, settings, the variable list and the
    /// state of the last formula (tree, node results, variables).
    ///</summary>
    internal unsafe class FormulaEngine
    {
        private readonly Dictionary<string, LinkedListNode<KeyValuePair<string, ParsedFormula>>> _Cache =
            new Dictionary<string, LinkedListNode<KeyValuePair<string, ParsedFormula>>>();

        ///<summary> Most recently used first; the last entry is evicted when the cache is full. </summary>
        private readonly LinkedList<KeyValuePair<string, ParsedFormula>> _CacheOrder = new LinkedList<KeyValuePair<string, ParsedFormula>>();

        private uint _CacheSize = 100;
        private IVarList* _VarList;
        private ParsedFormula _LastFormula;
        private FormulaEvaluator _LastEvaluation;

        public FormulaEngine()
        {
            TabSize = 8;
            Epsilon = 1e-10;
        }

        public int TabSize { get; set; }

        public double Epsilon { get; set; }

        public uint CacheSize
        {
            get { return _CacheSize; }
            set
            {
                _CacheSize = value;
                TrimCache();
            }
        }

        public IEnumerable<string> LastVarNames
        {
            get { return _LastFormula == null ? new List<string>() : _LastFormula.VarNames.ToList(); }
        }

        ///<summary> Takes ownership of the block; frees the one held before. </summary>
        public void SetVarList(IVarList* list)
        {
            if (_VarList != null)
            {
                IVarList.Destroy(_VarList);
            }
            _VarList = list;
        }

        public void ClearCache()
        {
            _Cache.Clear();
            _CacheOrder.Clear();
        }

        private void TrimCache()
        {
            while (_CacheOrder.Count > _CacheSize)
            {
                _Cache.Remove(_CacheOrder.Last.Value.Key);
                _CacheOrder.RemoveLast();
            }
        }

        ///<summary> Parses through the cache. Syntax errors are not cached. </summary>
        private ParsedFormula Parse(string formula)
        {
            LinkedListNode<KeyValuePair<string, ParsedFormula>> lEntry;
            if (_Cache.TryGetValue(formula, out lEntry))
            {
                _CacheOrder.Remove(lEntry);
                _CacheOrder.AddFirst(lEntry);
                return lEntry.Value.Value;
            }
            ParsedFormula lParsed = FormulaParser.Parse(formula, TabSize);
            if (lParsed != null && _CacheSize > 0)
            {
                _Cache[formula] = _CacheOrder.AddFirst(new KeyValuePair<string, ParsedFormula>(formula, lParsed));
                TrimCache();
            }
            return lParsed;
        }

        ///<summary>
        /// Parses the formula and evaluates it when evaluate is true. value is a double or a string
        /// after a successful evaluation and null otherwise.
        ///</summary>
        public int ParseAndEvaluate(string formula, bool evaluate, out object value, out ErrorPosition position)
        {
            value = null;
            position = new ErrorPosition();
            _LastFormula = null;
            _LastEvaluation = null;
            try
            {
                _LastFormula = formula == null ? null : Parse(formula);
                if (_LastFormula == null)
                {
                    return Status.NoParseTreeProduced;
                }
                if (evaluate)
                {
                    _LastEvaluation = new FormulaEvaluator(Epsilon, _VarList == null ? null : _VarList->List);
                    value = _LastEvaluation.Evaluate(_LastFormula.Root);
                }
                return Status.Ok;
            }
            catch (FormulaException e)
            {
                position = e.Position;
                return e.Status;
            }
            catch (Exception)
            {
                return Status.UnknownError;
            }
        }

        ///<summary> The tree of the last formula with the values of its evaluated nodes; null when there is none. </summary>
        public TreeNodeWrapper GetLastTree()
        {
            return _LastFormula == null ? null : Export(_LastFormula.Root, _LastEvaluation);
        }

        ///<summary> The tree of the given formula, parsed only; null after a syntax error or for an empty formula. </summary>
        public TreeNodeWrapper GetTree(string formula)
        {
            try
            {
                ParsedFormula lParsed = Parse(formula);
                return lParsed == null ? null : Export(lParsed.Root, null);
            }
            catch (FormulaException)
            {
                return null;
            }
        }

        private static TreeNodeWrapper Export(Node node, FormulaEvaluator evaluation)
        {
            object lValue = null;
            if (evaluation != null)
            {
                evaluation.Results.TryGetValue(node, out lValue);
            }
            return new TreeNodeWrapper
                {
                    Name = node.Name,
                    Type = node.Type,
                    SubResult = lValue == null ? null : FormulaEvaluator.ToText(lValue),
                    Childs = node.Children.Length == 0 ? null : node.Children.Select(x => Export(x, evaluation)).ToList()
                };
        }

        ///<summary> The value a variable had in the last evaluation. </summary>
        public bool TryGetLastVariableValue(string name, out object value)
        {
            value = null;
            return _LastEvaluation != null && name != null && _LastEvaluation.VarValues.TryGetValue(name, out value);
        }
    }
}
