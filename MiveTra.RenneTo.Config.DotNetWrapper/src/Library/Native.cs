// Allocators, handle helpers and the small native-side entry points the wrapper calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

/// <summary>Allocator of the decompiled collection classes (operator new/delete).</summary>
internal static class Module1
{
    public static unsafe void* @new(uint size) { return (void*)Marshal.AllocHGlobal((int)size); }

    public static unsafe void delete(void* p)
    {
        if (p != null)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }
}

/// <summary>Allocator used by the validation containers.</summary>
internal static class NativeHeap
{
    public static unsafe void* @new(uint size) { return Module1.@new(size); }

    public static unsafe void delete(void* p) { Module1.delete(p); }
}

/// <summary>Allocator and string assignment used by the collections and SmallStringBuffer.</summary>
internal static class NativeGlobals
{
    public static unsafe void* New(uint size) { return Module1.@new(size); }

    public static unsafe void Delete(void* p) { Module1.delete(p); }

    /// <summary>Assigns count characters of t from position start to s (inline buffer of 7 characters, else heap).</summary>
    public static unsafe void Assign(NativeRuntimeTypes.SmallStringBuffer* s, NativeRuntimeTypes.SmallStringBuffer* t, uint start, uint count)
    {
        int length = *((int*)t + 4);
        char* source = 8 <= (uint)*((int*)t + 5) ? *(char**)t : (char*)t;
        uint n = (uint)Math.Max(0, length - (int)start);
        if (count < n)
        {
            n = count;
        }
        char* target = (char*)s;
        if (n >= 8)
        {
            target = (char*)Module1.@new((n + 1) * 2);
            *(char**)s = target;
            *((int*)s + 5) = (int)n;
        }
        for (uint i = 0; i < n; i++)
        {
            target[i] = source[start + i];
        }
        target[n] = '\0';
        *((int*)s + 4) = (int)n;
    }
}

namespace DotNetWrapper
{
    /// <summary>Native-side release of one document manager.</summary>
    internal static class Module1
    {
        public static unsafe void LSL_destroyDocMan(IHome* home, IDocumentManager* documentManager)
        {
            var cfgHome = Native.Target<CfgHome>(home);
            var manager = Native.Target<CfgManager>(documentManager);
            if (cfgHome != null && manager != null)
            {
                cfgHome.DestroyManager(manager);
            }
        }
    }
}

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>Holds the GCHandle of the engine's error sink.</summary>
    internal struct ErrorHandler
    {
        public GCHandle Handle;
    }
}

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>Base of every engine object that a native struct can point at.</summary>
    internal abstract class CfgObject
    {
        /// <summary>The one struct allocated for this object (pointer identity), or zero.</summary>
        internal IntPtr NativePtr;

        /// <summary>The manager whose release frees the struct; null for objects the home frees.</summary>
        internal CfgManager Mgr;
    }

    /// <summary>Maps engine objects to their unmanaged structs and back.</summary>
    internal static unsafe class Native
    {
        private static readonly List<CfgObject> _Orphans = new List<CfgObject>();

        /// <summary>Returns the struct of the object, allocating it once.</summary>
        public static T* P<T>(CfgObject o) where T : unmanaged
        {
            if (o == null)
            {
                return null;
            }
            lock (_Orphans)
            {
                if (o.NativePtr == IntPtr.Zero)
                {
                    o.NativePtr = Marshal.AllocHGlobal(IntPtr.Size);
                    *(IntPtr*)o.NativePtr = GCHandle.ToIntPtr(GCHandle.Alloc(o));
                    if (o.Mgr != null)
                    {
                        o.Mgr.Allocated.Add(o);
                    }
                    else
                    {
                        _Orphans.Add(o);
                    }
                }
            }
            return (T*)o.NativePtr;
        }

        /// <summary>Resolves a struct pointer back to its engine object.</summary>
        public static T Target<T>(void* p) where T : class
        {
            if (p == null)
            {
                return null;
            }
            IntPtr handle = *(IntPtr*)p;
            if (handle == IntPtr.Zero)
            {
                return null;
            }
            return GCHandle.FromIntPtr(handle).Target as T;
        }

        /// <summary>Frees the struct and handle of one object.</summary>
        public static void Free(CfgObject o)
        {
            lock (_Orphans)
            {
                if (o.NativePtr != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(*(IntPtr*)o.NativePtr).Free();
                    Marshal.FreeHGlobal(o.NativePtr);
                    o.NativePtr = IntPtr.Zero;
                }
                _Orphans.Remove(o);
            }
        }

        /// <summary>Frees every object allocated without a manager that belongs to the home.</summary>
        public static void FreeOrphans(CfgHome home)
        {
            List<CfgObject> list;
            lock (_Orphans)
            {
                list = _Orphans.FindAll(o => o == home);
            }
            foreach (var o in list)
            {
                Free(o);
            }
        }

        /// <summary>Element count of the engine list a collection handle points at (0 when none).</summary>
        public static uint Count(void* container)
        {
            try
            {
                if (container == null || *(IntPtr*)container == IntPtr.Zero)
                {
                    return 0;
                }
                var list = GCHandle.FromIntPtr(*(IntPtr*)container).Target as System.Collections.ICollection;
                return list == null ? 0u : (uint)list.Count;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>Item index of the engine list a collection handle points at (null when none).</summary>
        public static object Item(void* container, uint index)
        {
            try
            {
                var list = GCHandle.FromIntPtr(*(IntPtr*)container).Target as System.Collections.IList;
                return list == null || index >= list.Count ? null : list[(int)index];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
