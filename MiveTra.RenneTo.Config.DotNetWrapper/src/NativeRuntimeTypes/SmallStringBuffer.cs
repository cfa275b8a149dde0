using System;
using System.Runtime.InteropServices;

namespace NativeRuntimeTypes
{
    /// <summary>
    /// A 28-byte native string with a 16-byte inline buffer, a length at offset 16 and a capacity
    /// at offset 20.
    /// </summary>
    [System.Runtime.CompilerServices.NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    unsafe struct SmallStringBuffer
    {
        /// <summary>
        /// Resets s to an empty inline string with capacity 7, then assigns all of t from position
        /// 0.
        /// </summary>
        public static unsafe void InitFrom(SmallStringBuffer* s, SmallStringBuffer* t)
        {
            // Initialize member: size:4 alignment:4 offset:20 : 0x7
            *((int*)s + 5) = 7;
            // Initialize member: size:4 alignment:4 offset:16
            *((int*)s + 4) = 0;
            // Initialize member: size:2 alignment:2 offset:0
            *((short*)s) = 0;
            NativeGlobals.Assign(s, t, 0u, UInt32.MaxValue);
        }
        /// <summary>
        /// A capacity of 8 or more means the data sits on the heap, and its pointer at offset 0 is
        /// freed. Below that the data is inline.
        /// </summary>
        public static unsafe void ReleaseBuffer(SmallStringBuffer* s)
        {
            if (8 <= (uint)*((int*)s + 5))
            {
                NativeGlobals.Delete((void*)*(int*)s);
            }
            // Initialize member: size:4 alignment:4 offset:20 : 0x7
            *((int*)s + 5) = 7;
            // Initialize member: size:4 alignment:4 offset:16
            *((int*)s + 4) = 0;
            // Initialize member: size:2 alignment:2 offset:0
            *((short*)s) = 0;
        }

    }
}
