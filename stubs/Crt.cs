// Stand-in for the Microsoft C/C++ runtime (CRT heap, operator new/delete, memmove) that the native module calls.
// The heap hands out addresses below 2 GB, as the 32-bit process did, so a pointer kept in an int field still works.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class NativeHeap
{
    [DllImport("libc")]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    const uint ArenaSize = 256u << 20;
    const int Header = 16;
    static readonly object s_lock = new object();
    static readonly Dictionary<uint, Stack<nint>> s_freeLists = new Dictionary<uint, Stack<nint>>();
    static nint s_next, s_end;

    /** Number of blocks handed out and not freed. */
    public static int Live;

    static void Map()
    {
        for (long hint = 0x10000000; hint < 0x70000000 && s_end == 0; hint += 0x10000000)
        {
            // PROT_READ|PROT_WRITE, MAP_PRIVATE|MAP_ANONYMOUS|MAP_FIXED_NOREPLACE
            nint p = mmap(new IntPtr(hint), new UIntPtr(ArenaSize), 3, 0x2 | 0x20 | 0x100000, -1, IntPtr.Zero);
            if (p != -1 && p != 0 && p + ArenaSize < 0x80000000L)
            {
                s_next = p;
                s_end = p + (nint)ArenaSize;
            }
        }
        if (s_end == 0)
            throw new OutOfMemoryException("no address range below 2 GB for the native heap");
    }

    static uint SizeClass(uint size)
    {
        uint c = 16;
        while (c < size)
            c <<= 1;
        return c;
    }

    /** Zeroed block of size bytes below 2 GB. */
    public static void* Alloc(uint size)
    {
        uint cls = SizeClass(size);
        nint p;
        lock (s_lock)
        {
            if (s_end == 0)
                Map();
            if (s_freeLists.TryGetValue(cls, out var list) && list.Count > 0)
                p = list.Pop();
            else
            {
                if (s_next + Header + (nint)cls > s_end)
                    return null;
                p = s_next + Header;
                s_next += Header + (nint)cls;
            }
            Live++;
        }
        *(uint*)(p - Header) = cls;
        for (uint i = 0; i < cls; i += 8)
            *(long*)(p + i) = 0;
        return (void*)p;
    }

    public static void Free(void* ptr)
    {
        if (ptr == null)
            return;
        uint cls = *(uint*)((nint)ptr - Header);
        lock (s_lock)
        {
            if (!s_freeLists.TryGetValue(cls, out var list))
                s_freeLists[cls] = list = new Stack<nint>();
            list.Push((nint)ptr);
            Live--;
        }
    }

    public static uint SizeOf(void* ptr)
    {
        return *(uint*)((nint)ptr - Header);
    }
}

partial class Module1
{
    /// <summary>
    /// Returns null once the 256 MB arena is used up, where operator new throws std::bad_alloc; the
    /// block also comes back zeroed, which operator new does not do.
    /// </summary>
    internal static unsafe void* @new(uint size) { return NativeHeap.Alloc(size); }

    internal static unsafe void delete(void* p, uint size) { NativeHeap.Free(p); }

    internal static unsafe void delete(void* p) { NativeHeap.Free(p); }

    /// <summary>
    /// The product count * size wraps around in uint here, whereas the CRT calloc returns null when
    /// that product overflows.
    /// </summary>
    internal static unsafe void* calloc(uint count, uint size) { return NativeHeap.Alloc(count * size); }

    internal static unsafe void free(void* p) { NativeHeap.Free(p); }

    /** Grows or shrinks a block, the new part zeroed. */
    internal static unsafe void* _recalloc(void* p, uint count, uint size)
    {
        uint bytes = count * size;
        void* block = NativeHeap.Alloc(bytes);
        if (block != null && p != null)
        {
            uint old = NativeHeap.SizeOf(p);
            Buffer.MemoryCopy(p, block, bytes, old < bytes ? old : bytes);
            NativeHeap.Free(p);
        }
        return block;
    }

    internal static unsafe void* memmove(void* dst, void* src, uint count)
    {
        Buffer.MemoryCopy(src, dst, count, count);
        return dst;
    }

    /** xmlMalloc / xmlFree of the XML values. */
    internal static unsafe void* xmlMalloc(uint size) { return NativeHeap.Alloc(size); }

    internal static unsafe void xmlFree(void* p) { NativeHeap.Free(p); }

    /** std::_Xbad_alloc. */
    internal static void ThrowBadArrayNewLength() { throw new OutOfMemoryException("bad array new length"); }

    /// <summary>
    /// Throws a catchable ArgumentException, whereas the CRT routine calls the invalid parameter
    /// handler and then ends the process.
    /// </summary>
    internal static void _invalid_parameter_noinfo_noreturn() { throw new ArgumentException("invalid parameter"); }

    /** std::allocator::deallocate. */
    internal static unsafe void Deallocate(void* p, uint count, uint size) { NativeHeap.Free(p); }
}
