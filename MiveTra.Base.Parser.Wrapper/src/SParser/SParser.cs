using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiveTra.Base.Parser.Wrapper;

namespace Fentavan.SParser
{
    ///<summary>
    /// The formula parser as the wrapper sees it: constructed in place inside a block of unmanaged
    /// memory, it holds one GCHandle to the managed FormulaEngine that does the work.
    ///</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SParser
    {
        private IntPtr _Engine;

        ///<summary> Builds the parser inside memory. The argument is ignored. </summary>
        public static SParser* Construct(SParser* memory, int arg)
        {
            memory->_Engine = GCHandle.ToIntPtr(GCHandle.Alloc(new FormulaEngine()));
            return memory;
        }

        private FormulaEngine Engine
        {
            get { return (FormulaEngine)GCHandle.FromIntPtr(_Engine).Target; }
        }

        ///<summary> Takes ownership of the variable list block; a previous one is freed. </summary>
        public void SetVarList(IVarList* list)
        {
            Engine.SetVarList(list);
        }

        public uint getCacheSize()
        {
            return Engine.CacheSize;
        }

        public void setCacheSize(uint cacheSize)
        {
            Engine.CacheSize = cacheSize;
        }

        public void clearCache()
        {
            Engine.ClearCache();
        }

        public int getTabSize()
        {
            return Engine.TabSize;
        }

        public void setTabSize(int tabSize)
        {
            Engine.TabSize = tabSize;
        }

        public void setEpsilon(double epsilon)
        {
            Engine.Epsilon = epsilon;
        }

        public double getEpsilon()
        {
            return Engine.Epsilon;
        }

        ///<summary> Parses (and evaluates) a formula; returns the status code. </summary>
        public int parseAndEvaluate(string formula, bool evaluate, out object value, out ErrorPosition position)
        {
            return Engine.ParseAndEvaluate(formula, evaluate, out value, out position);
        }

        ///<summary> The tree of the last formula, or of the given one when formula is not null. </summary>
        public TreeNodeWrapper getParseTree(string formula)
        {
            return formula == null ? Engine.GetLastTree() : Engine.GetTree(formula);
        }

        public IEnumerable<string> getVarNames()
        {
            return Engine.LastVarNames;
        }

        public bool getVariableValue(string name, out object value)
        {
            return Engine.TryGetLastVariableValue(name, out value);
        }

        ///<summary> Frees the variable list block and the engine handle. </summary>
        public void Destroy()
        {
            Engine.SetVarList(null);
            GCHandle.FromIntPtr(_Engine).Free();
            _Engine = IntPtr.Zero;
        }
    }

    ///<summary>
    /// The variable list the parser asks for values: one GCHandle to the managed IWrapperVarList.
    ///</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IVarList
    {
        private IntPtr _List;

        public IWrapperVarList List
        {
            get { return (IWrapperVarList)GCHandle.FromIntPtr(_List).Target; }
        }

        ///<summary> Frees the handle and the block itself. </summary>
        public static void Destroy(IVarList* list)
        {
            if (list->_List != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(list->_List).Free();
            }
            Marshal.FreeHGlobal(new IntPtr(list));
        }
    }
}
