/*
 * Exposes a parser wrapper as a managed API for parsing and evaluating expressions, building parse
 * trees, reading variables and tuning cache size, tab size and epsilon. Variable lookups made by
 * the wrapper go through the nested InternalVarList, which asks the IVariableListProvider given to
 * SetVariableList and copies the answer into a DiverseWrapper. Parse turns the wrapper's integer
 * status and type codes into StatusCode and VariableType. After Dispose the wrapper field is null,
 * so later member calls throw.
 */
using System;
using System.Collections.Generic;
using MiveTra.Base.Parser.Wrapper;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Parser
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")] 
	public class Parser : IDisposable
	{
		private SParserWrapper _SParser;

		private readonly InternalVarList _InternalVarList;

		public Parser()
		{
			_SParser = new SParserWrapper();

			_InternalVarList = new InternalVarList();
			// The same InternalVarList stays registered for the parser's lifetime; SetVariableList
			// only swaps the provider inside it.
			_SParser.SetVarList(_InternalVarList);
		}

		#region private classes / interface / ...

		private class InternalVarList : IWrapperVarList
		{
			private static readonly ILogger _Logger = LogManager.GetLogger(typeof(InternalVarList));

			private IVariableListProvider _VariableList;
			internal void SetVarList( IVariableListProvider variableList )
			{
				_VariableList = variableList;
			}

			/// <summary>
			/// Returns 0 with varValue filled when the provider knows the variable, 1 when it
			/// returns null, and 2 after logging any exception.
			/// </summary>
			public int GetVarValue( string varName, out DiverseWrapper varValue )
			{
				try
				{
					// If no provider has been set yet, this throws a NullReferenceException, which
					// is caught below and reported as code 2.
					Variable newValue = _VariableList.SetVariable(varName);
					if (newValue != null)
					{
						varValue = new DiverseWrapper();

						varValue.Type = (int)newValue.VariableType;
						varValue.DoubleValue = newValue.DoubleValue;
						varValue.StringValue = newValue.StringValue;

						return 0;
					}
					else
					{
						varValue = null;

						return 1;
					}
				}
				catch( System.Exception e )
				{
					string message = string.Format( System.Globalization.CultureInfo.InvariantCulture, "Exception accessing variable {0}", varName );
					_Logger.Error( message, e );
					varValue = null;

					return 2;
				}
			}
		}
		#endregion
		#region public methods

		public ParseResult Parse( string expression, bool evaluate = true)
		{
			StatusCode resultState;
			DiverseWrapper result;
			int tempState;
			_SParser.ParseAndEvaluate(expression, out result, out tempState, evaluate);
			resultState = (StatusCode)tempState;

			VariableType resultType = (VariableType)result.Type;

			object resultValue = null;
			// Only Double and String carry a value; any other result type leaves Value null.
			switch( resultType )
			{
				case VariableType.Double:
					resultValue = result.DoubleValue;
					break;
				case VariableType.String:
					resultValue = result.StringValue;
					break;
			}

			// The error position properties are read from the wrapper right after this call, so
			// they describe this expression.
			return new ParseResult
				       {
				   State = resultState,
				   Value = resultValue,
				   ValueType = resultType,
				   IsLastErrorPositionAvailable = _SParser.IsLastErrorPositionAvailable,
				   LastErrorColumnNumber = _SParser.LastErrorColumnNumber,
				   LastErrorLineNumber = _SParser.LastErrorLineNumber,
				   LastErrorLength = _SParser.LastErrorStringLength
			};
		}

		public TreeNode GetParseTree()
		{
		    TreeNodeWrapper tree = _SParser.GetParseTree();
		    return new TreeNode( tree );
		}

        public TreeNode GetParseTree(string formula)
        {
            TreeNodeWrapper tree = _SParser.GetParseTree( formula );
            return new TreeNode( tree );
        }

        public IEnumerable<string> UsedVariables
		{
			get { return _SParser.GetVarNames(); }
		}

		public void SetVariableList( IVariableListProvider variableList)
		{
			_InternalVarList.SetVarList(variableList);
		}

		public Variable GetVariable( string name )
		{
			DiverseWrapper result;
			// Any state other than 0 means the variable could not be read, and null is returned.
			int state = _SParser.RetrieveVariableValue(name, out result);
			if( state == 0 )
			{
				return new Variable
				       	{
				       		VariableType = (VariableType)result.Type,
				       		DoubleValue = result.DoubleValue,
				       		StringValue = result.StringValue
				       	};
			}
			else
			{
				return null;
			}
		}

		public int CacheSize
		{ 
			get
			{
				return _SParser.GetCacheSize();
			} 
			set
			{
				_SParser.SetCacheSize(value);
			}
		}

		public void ClearCache()
		{
			_SParser.ClearCache();
		}

		public int TabSize
		{
			get { return _SParser.GetTabSize(); }
			set { _SParser.SetTabSize(value); }
		}

		public double Epsilon
        {
        get { return _SParser.GetEpsilon(); }
		set { _SParser.SetEpsilon(value); }
		}
		#endregion

		#region Implementation of IDisposable

		/// <summary>
		/// Do not make this method virtual.
		/// A derived class should not be able to override this method.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose(bool completeDispose )
		{
			// The null check makes a second Dispose call do nothing; completeDispose is not
			// consulted.
			if (_SParser == null)
			{
				return;
			}
			_SParser.Dispose();
			_SParser = null;
		}

		#endregion
	}
}
