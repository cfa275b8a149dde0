/*
 * Native-layout handle type with a static move-assign hook that does no work.
 */
namespace NativeRuntimeTypes
{
    [System.Runtime.CompilerServices.NativeCppClass]
    unsafe struct MovableHandle
    {
        public static unsafe void MoveAssign(MovableHandle* s, MovableHandle* t)
        {
        }
    }
}
