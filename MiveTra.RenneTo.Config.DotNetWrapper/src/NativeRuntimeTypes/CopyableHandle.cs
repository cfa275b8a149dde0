/*
 * Native-layout handle type whose static copy-assign hook leaves both handles unchanged.
 */
namespace NativeRuntimeTypes
{
    [System.Runtime.CompilerServices.NativeCppClass]
    unsafe struct CopyableHandle
    {
        
        public static unsafe void CopyAssign(CopyableHandle* s, CopyableHandle* t)
        {
        }

    }
}
