/*
 * Wraps a native formula parser that lives in unmanaged memory. The constructor builds the parser
 * in place inside a raw allocation and stores the pointer, and the cache, tab and epsilon methods
 * then forward through that pointer. The overloads of ParseAndEvaluate fill in defaults and pass
 * to a four-argument overload. The last-error position is kept in managed fields and exposed as
 * plain properties. Variable lookups are supplied by wrapping a managed IWrapperVarList in a small
 * native adapter that is handed to the parser.
 */
using System;
using System.Runtime.InteropServices;
using Fentavan.SParser;

namespace MiveTra.Base.Parser.Wrapper
{
    ///<summary>
    /// Managed wrapper around the native formula parser.
    ///</summary>
    public partial class SParserWrapper : IDisposable
    {
                #region Class variables
        
        ///<summary> Pointer to the native object </summary>
        private unsafe SParser* _PSParser;        

        /// <summary>
        /// Error-position state kept on the managed side; within this file only the properties
        /// below read or write these fields.
        /// </summary>
        private bool _isLastErrorPositionAvailable;
        private int _lastErrorColumnNumber;
        private int _lastErrorLineNumber;
        private int _lastErrorStringLength;

        #endregion //Class variables

        #region managed code
        ///<summary><para>Constraints: none</para><para>Normal constructor</para></summary>
        public unsafe SParserWrapper()
        {
SParser* memory = (SParser*)Marshal.AllocHGlobal(272).ToPointer();
 bool constructed = false;
SParser* parser;
// The constructor runs in place in the 272-byte block. Both branches set constructed, so the
// finally frees the block only when Construct throws. A null block leaves the parser null.
try{if( memory != null ) { parser = SParser.Construct(memory, 0) ; constructed = true;} else {parser = null;constructed=true;}}finally{if (!constructed) {Marshal.FreeHGlobal(new IntPtr(memory));}}

             _PSParser =parser;

                    }


                                    /// <summary>
        /// Computes the result of a formula
        /// </summary>
        /// <param name="formula">The formula to evaluate</param>
        /// <param name="result">The container for the result of the evaluation</param>
        /// <param name="statusCode">A code for the execution status  </param>
        /// 
        public void ParseAndEvaluate(string formula, out DiverseWrapper result, out int statusCode){

            // Passes to the four-argument overload with true as the final argument; the two
            // shorter overloads below do the same.
            ParseAndEvaluate(formula, out result, out statusCode, true);

        }
        ///<summary>
        /// Computes the result of a formula
        /// </summary>
        /// <param name="formula">The formula to evaluate</param>
        /// <param name="statusCode">A code for the execution status  </param>
        public void ParseAndEvaluate(string formula, out  int statusCode){

            // The new DiverseWrapper only fills the out argument, and the result written into it
            // is thrown away.
            DiverseWrapper arglist = new DiverseWrapper();
            ParseAndEvaluate(formula, out arglist, out statusCode, true );

        }
        /// <summary>
        /// Computes the result of a formula
        /// </summary>
        /// <param name="formula">The formula to evaluate</param>
        public void ParseAndEvaluate(string formula){

            int statusCode;
            DiverseWrapper arglist = new DiverseWrapper();
            // Both the result and the status code are discarded, so this overload gives the caller
            // nothing back.
            ParseAndEvaluate(formula, out arglist, out statusCode, true );

        }

        
        ///<summary><para>Constraints: none</para><para></para></summary>
        public bool IsLastErrorPositionAvailable{
            // U1 marshals the bool as a single byte wherever this accessor crosses the native
            // boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get{ 
            return this._isLastErrorPositionAvailable ;

            }
            [param: MarshalAs(UnmanagedType.U1)]
            set{
            this._isLastErrorPositionAvailable = value;
            }

        } 
        
        ///<summary><para>Constraints: none</para><para></para></summary>
        public int LastErrorColumnNumber{
            get{ 
            return this._lastErrorColumnNumber ;

            }
            set{

            this._lastErrorColumnNumber = value;
            }
        } 
        
        ///<summary><para>Constraints: none</para><para></para></summary>
        public int LastErrorLineNumber{
            get{ 
            return this._lastErrorLineNumber ;

            }
            set{

            this._lastErrorLineNumber = value;
            }
        } 
        
        ///<summary><para>Constraints: none</para><para></para></summary>
        public int LastErrorStringLength{
            get{ 
            return this._lastErrorStringLength ;

            }
            set{

            this._lastErrorStringLength = value;
            }
        } 

        public unsafe void SetVarList(IWrapperVarList varList)
        {
InternalVarList* memory = (InternalVarList*)Marshal.AllocHGlobal(8).ToPointer();
 bool constructed = false;
InternalVarList* internalVarList;
// Uses the same in-place pattern as the constructor: an 8-byte block holds an adapter built around
// the managed varList and is freed only if Construct throws.
try{if( memory != null ) { internalVarList = InternalVarList.Construct(memory, varList) ; constructed = true;} else {internalVarList = null;constructed=true;}}finally{if (!constructed) {Marshal.FreeHGlobal(new IntPtr(memory));}}

        // The adapter is passed on as an IVarList pointer. No field here keeps it, so each call
        // builds a new adapter.
        _PSParser->SetVarList((IVarList*)(internalVarList));
        }
        
        
        public unsafe int GetCacheSize()
        {
        // The native cache size is cast down to int before it is returned.
        return (int)_PSParser->getCacheSize();
        }
        
        
        public unsafe void SetCacheSize(int cacheSize)
        {
        // The int is cast to uint, so in the default unchecked context -1 arrives as 4294967295.
        _PSParser->setCacheSize((uint)cacheSize);
        }

        public unsafe void ClearCache()
        {
        _PSParser->clearCache();
        }
        
        public unsafe int GetTabSize()
        {
        return _PSParser->getTabSize();
        }
        
        public unsafe void SetTabSize(int tabSize)
        {
        // The value goes straight to the native parser with no range check here.
        _PSParser->setTabSize(tabSize);
        }
        
        public unsafe void SetEpsilon(double epsilon)
        {
        // Epsilon is passed through unchanged; this wrapper does no validation.
        _PSParser->setEpsilon(epsilon);
        }
        
        public unsafe double GetEpsilon()
        {
        return _PSParser->getEpsilon();
        }
                #region IDisposable Member

        ///<summary><para>Constraints: none</para><para></para></summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Only the disposing path calls ReleaseNativeParser; Dispose(false) does nothing in
            // this class.
            if(disposing)
            {
                this.ReleaseNativeParser();
                
            }
        }


        ///<summary><para>Constraints: none</para><para></para></summary>
        public void Dispose()
        {
                Dispose(true);
            // After Dispose(true) has run, this stops the finalizer from running for the object.
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
