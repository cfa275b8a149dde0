using System;
using System.Runtime.InteropServices;

namespace MiveTra.Base.Parser.Wrapper
{
    ///<summary>
    /// The block handed to the formula engine as its variable list: a GCHandle to the managed
    /// IWrapperVarList. Same layout as Fentavan.SParser.IVarList, which it is cast to.
    ///</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct InternalVarList
    {
        private IntPtr _List;

        ///<summary> Builds the variable list in place inside memory (8 bytes). </summary>
        public static InternalVarList* Construct(InternalVarList* memory, IWrapperVarList list)
        {
            memory->_List = GCHandle.ToIntPtr(GCHandle.Alloc(list));
            return memory;
        }
    }
}
