// Stand-in for the Microsoft C++ standard library (32-bit layouts: strings, string buffers, lists, vectors) and
// boost's shared_ptr, as far as the native module calls them.
using System.Runtime.InteropServices;

namespace std
{
    public struct dg { [StructLayout(LayoutKind.Sequential, Size = 16)] public struct _Bxty { } }

    public struct df { [StructLayout(LayoutKind.Sequential, Size = 16)] public struct _Bxty { } }

    /** std::wstring: 16-byte buffer (8 characters) or heap pointer at 0, size at +16, capacity at +20. */
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct wstring { }

    /** std::string: 16-byte buffer or heap pointer at 0, size at +16, capacity at +20. */
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct basic_string { }

    /** std::string::iterator */
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct string_iterator { }

    /** std::basic_streambuf: get area (+4 first, +20 next, +36 end) and put area (+8 first, +24 next, +40 end). */
    [StructLayout(LayoutKind.Explicit, Size = 56)]
    public struct basic_streambuf
    {
        [FieldOffset(4)] public int _Gfirst;
        [FieldOffset(8)] public int _Pfirst;
        [FieldOffset(20)] public int _Gnext;
        [FieldOffset(24)] public int _Pnext;
        [FieldOffset(36)] public int _Gend;
        [FieldOffset(40)] public int _Pend;
    }

    /** std::basic_stringbuf: the stream buffer, then _Seekhigh at +56 and _Mystate at +60. */
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    public struct basic_stringbuf { }

    [StructLayout(LayoutKind.Sequential, Size = 88)]
    public struct basic_ios { }

    [StructLayout(LayoutKind.Sequential, Size = 192)]
    public struct basic_ostringstream { }

    [StructLayout(LayoutKind.Sequential, Size = 168)]
    public struct basic_stringstream { }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public struct vector { }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct list { }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public struct list_node { }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct dc { }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct co { }
}

namespace boost
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct shared_ptr { }

    namespace detail
    {
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        public struct shared_count { }
    }
}

partial class Module1
{
    /** basic_string::npos */
    internal static readonly uint StringNpos = uint.MaxValue;
    internal static readonly uint WStringNpos = uint.MaxValue;

    static unsafe void* StringData(void* self, uint bufferChars)
    {
        return *(uint*)((byte*)self + 20) < bufferChars ? self : (void*)(nint)(*(int*)self);
    }

    static unsafe void StringAssign(void* self, void* text, uint count, uint charSize, uint bufferChars)
    {
        uint capacity = *(uint*)((byte*)self + 20);
        if (count >= bufferChars && count > capacity)
        {
            void* block = @new((count + 1) * charSize);
            memmove(block, text, count * charSize);
            if (capacity >= bufferChars)
                delete((void*)(nint)(*(int*)self));
            for (int i = 0; i < 16; i++)
                ((byte*)self)[i] = 0;
            *(int*)self = (int)block;
            *(uint*)((byte*)self + 20) = count;
        }
        else
            memmove(StringData(self, bufferChars), text, count * charSize);
        byte* end = (byte*)StringData(self, bufferChars) + count * charSize;
        for (uint i = 0; i < charSize; i++)
            end[i] = 0;
        *(uint*)((byte*)self + 16) = count;
    }

    static unsafe void StringAssignFrom(void* self, void* right, uint pos, uint count, uint charSize, uint bufferChars)
    {
        uint size = *(uint*)((byte*)right + 16);
        // Where pos lies past the end of right, this stub throws ArgumentOutOfRangeException. The
        // C++ library throws std::out_of_range instead.
        if (pos > size)
            throw new System.ArgumentOutOfRangeException(nameof(pos));
        if (count > size - pos)
            count = size - pos;
        StringAssign(self, (byte*)StringData(right, bufferChars) + pos * charSize, count, charSize, bufferChars);
    }

    static unsafe void StringTidy(void* self, bool built, uint newSize, uint charSize, uint bufferChars)
    {
        if (built && *(uint*)((byte*)self + 20) >= bufferChars)
        {
            void* block = (void*)(nint)(*(int*)self);
            memmove(self, block, newSize * charSize);
            delete(block);
        }
        *(uint*)((byte*)self + 20) = bufferChars - 1;
        *(uint*)((byte*)self + 16) = newSize;
        for (uint i = 0; i < charSize; i++)
            ((byte*)self)[newSize * charSize + i] = 0;
    }

    /** wstring::assign(const wchar_t*, size_type) */
    internal static unsafe std.wstring* WString_Assign(std.wstring* self, char* text, uint count)
    {
        StringAssign(self, text, count, 2u, 8u);
        return self;
    }

    /** wstring::assign(const wstring&, size_type pos, size_type count) */
    internal static unsafe std.wstring* WString_Assign(std.wstring* self, std.wstring* right, uint pos, uint count)
    {
        StringAssignFrom(self, right, pos, count, 2u, 8u);
        return self;
    }

    /** string::assign(const string&, size_type pos, size_type count) */
    internal static unsafe std.basic_string* String_Assign(std.basic_string* self, std.basic_string* right, uint pos, uint count)
    {
        StringAssignFrom(self, right, pos, count, 1u, 16u);
        return self;
    }

    /** string::_Tidy */
    internal static unsafe void String_Tidy(std.basic_string* self, bool built, uint newSize) { StringTidy(self, built, newSize, 1u, 16u); }

    /** wstring::_Tidy */
    internal static unsafe void WString_Tidy(std.wstring* self, bool built, uint newSize) { StringTidy(self, built, newSize, 2u, 8u); }

    /** basic_ostringstream / basic_stringstream / basic_ios destructors: the stand-in streams hold nothing to free. */
    internal static unsafe void OStringStream_Destroy(std.basic_ostringstream* self) { }

    internal static unsafe void StringStream_Destroy(std.basic_stringstream* self) { }

    internal static unsafe void Ios_Destroy(std.basic_ios* self) { }

    /** basic_streambuf::setp */
    internal static unsafe void Streambuf_setp(std.basic_streambuf* self, sbyte* first, sbyte* last)
    {
        self->_Pfirst = (int)first;
        self->_Pnext = (int)first;
        self->_Pend = (int)last;
    }

    /** basic_streambuf::setg */
    internal static unsafe void Streambuf_setg(std.basic_streambuf* self, sbyte* first, sbyte* next, sbyte* last)
    {
        self->_Gfirst = (int)first;
        self->_Gnext = (int)next;
        self->_Gend = (int)last;
    }

    /** basic_streambuf::egptr */
    internal static unsafe sbyte* Streambuf_egptr(std.basic_streambuf* self) { return (sbyte*)(nint)self->_Gend; }

    /** basic_streambuf::epptr */
    internal static unsafe sbyte* Streambuf_epptr(std.basic_streambuf* self) { return (sbyte*)(nint)self->_Pend; }

    /** basic_streambuf::eback */
    internal static unsafe sbyte* Streambuf_eback(std.basic_streambuf* self) { return (sbyte*)(nint)self->_Gfirst; }

    /** basic_streambuf::pptr */
    internal static unsafe sbyte* Streambuf_pptr(std.basic_streambuf* self) { return (sbyte*)(nint)self->_Pnext; }

    /** boost::detail::sp_counted_base::release: use count at +4, weak count at +8. */
    internal static unsafe void SharedCount_Release(int counted)
    {
        int* count = (int*)(nint)counted;
        // When the use count reaches zero, boost calls dispose() to free the owned object before
        // it drops the weak count. It then frees the count block through the virtual destroy().
        // This stub frees the count block directly and never frees the owned object.
        if (--count[1] == 0 && --count[2] == 0)
            delete(count);
    }
}
