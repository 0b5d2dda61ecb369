/*
 * Helpers for the ripper DLL that work on native objects through raw pointers at fixed byte
 * offsets: property accessors, UTF-16 to multibyte and UTF-8 string conversion, allocation and
 * string-container upkeep, GCHandle slots linking native objects to managed business logic and
 * data models, and handlers for the station dialog and rip page. The ATL-style conversion routines
 * choose between a 128-element inline buffer and heap memory through AllocConversionBuffer. They
 * report failures through ThrowLastWin32Error and ThrowHResult, which raise MFC memory or OLE
 * exceptions. GCHandle slots keep a 32-bit handle value in their first word. The rip page sends
 * volume, pause and playback to a decoder manager embedded at offset 204 of the page.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using AutoRip;

partial class Module1
{
    /// <summary>
    /// The properties object holds 4-byte CString members at offsets 4, 8, 12, 16 and 20; these
    /// accessors never touch offset 0. Getters return the member's address, so a caller can change
    /// it in place, while setters copy the caller's string in with CString_Assign.
    /// </summary>
    internal static unsafe ATL.CString* AutoRipFileProperties_getFormatVersion(CXMLExpImpProperties* props)
    {
        return (ATL.CString*)((byte*)props + 4);
    }

    internal static unsafe void AutoRipFileProperties_setFormatVersion(CXMLExpImpProperties* props, ATL.CString* strVersion)
    {
        CString_Assign((ATL.CString*)((byte*)props + 4), strVersion);
    }

    internal static unsafe ATL.CString* AutoRipFileProperties_getName(CXMLExpImpProperties* props)
    {
        return (ATL.CString*)((byte*)props + 8);
    }

    internal static unsafe void AutoRipFileProperties_setName(CXMLExpImpProperties* props, ATL.CString* strName)
    {
        CString_Assign((ATL.CString*)((byte*)props + 8), strName);
    }

    internal static unsafe ATL.CString* AutoRipFileProperties_getCreatedBy(CXMLExpImpProperties* props)
    {
        return (ATL.CString*)((byte*)props + 12);
    }

    internal static unsafe void AutoRipFileProperties_setCreatedBy(CXMLExpImpProperties* props, ATL.CString* strCreatedBy)
    {
        CString_Assign((ATL.CString*)((byte*)props + 12), strCreatedBy);
    }

    internal static unsafe ATL.CString* AutoRipFileProperties_getContentType(CXMLExpImpProperties* props)
    {
        return (ATL.CString*)((byte*)props + 16);
    }

    internal static unsafe void AutoRipFileProperties_setContentType(CXMLExpImpProperties* props, ATL.CString* strContentType)
    {
        CString_Assign((ATL.CString*)((byte*)props + 16), strContentType);
    }

    internal static unsafe ATL.CString* AutoRipFileProperties_getShortDescription(CXMLExpImpProperties* props)
    {
        return (ATL.CString*)((byte*)props + 20);
    }

    internal static unsafe void AutoRipFileProperties_setShortDescription(CXMLExpImpProperties* props, ATL.CString* strShortDescription)
    {
        CString_Assign((ATL.CString*)((byte*)props + 20), strShortDescription);
    }

    internal static unsafe void MusicFinderTab_RevertEntryByStationPlaylist(CMusicFinderTab* obj)
    {
        // The int at offset 16 records which kind of search ran last, and the CString at offset 12
        // holds its search term, so a revert replays that search with the same term.
        var eTypeOfLastSearch = *(int*)((byte*)obj + 16);
        switch (eTypeOfLastSearch)
        {
        // A station search also passes the byte at offset 20 as a flag; a playlist search does not
        // use it. Any type other than 1 or 2 does nothing.
        case 1:
            MusicFinderTab_SearchByStation(obj, (ATL.CString*)((byte*)obj + 12), *((byte*)obj + 20) != 0);
            break;
        case 2:
            MusicFinderTab_SearchByPlaylist(obj, (ATL.CString*)((byte*)obj + 12));
            break;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MusicFinderTab_EmitCriticalOperation(CMusicFinderTab* obj, CriticalOperations.EType coType)
    {
        // Returns false for every operation type and does not read obj.
        return false;
    }

    [SecuritySafeCritical]
    internal static unsafe Wishlist.WishesAndSearchBusinessLogicBase GetBussinessLogic(WishesBussinessLogicRoot* ptr) { return (Wishlist.WishesAndSearchBusinessLogicBase)((GCHandle)(new IntPtr(*(int*)ptr))).Target; }

    [SecuritySafeCritical]
    internal static unsafe Wishlist.WishesAndSearchBusinessLogicBase DereferenceBussinessLogic(WishesBussinessLogicRoot* ptr) { return (Wishlist.WishesAndSearchBusinessLogicBase)((GCHandle)(new IntPtr(*(int*)ptr))).Target; }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe WishesBussinessLogicRoot* SetBussinessLogic(WishesBussinessLogicRoot* ptr, Wishlist.WishesAndSearchBusinessLogicBase bl) { GCHandle handle = (GCHandle)(new IntPtr(*(int*)ptr)); handle.Target = bl; return ptr; }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeBussinessLogic(WishesBussinessLogicRoot* ptr) { ((GCHandle)(new IntPtr(*(int*)ptr))).Free(); *(int*)ptr = 0; }

    internal static unsafe void W2AConversion_Release(ATL.CW2A* self)
    {
        // The first word points at the converted text; offsets 4 onward hold the inline buffer.
        // Only a pointer that differs from that inline buffer came from the heap and is freed.
        sbyte* buffer = *(sbyte**)self;
        if (buffer != (sbyte*)((byte*)self + 4))
        {
            free(buffer);
        }
    }

    internal static unsafe void W2AConversion_Init(ATL.CW2A* self, char* psz, uint nConvertCodePage)
    {
        // A null source leaves a null result pointer, and no allocation or conversion is
        // attempted.
        if (psz == null)
        {
            *(sbyte**)self = null;
            return;
        }

        char* end = psz;
        while (*end != 0)
        {
            end++;
        }
        // Length counts the terminator, so the converted output is null-terminated as well.
        int length = (int)(end - psz) + 1;
        // Four bytes per UTF-16 unit is the first estimate. Example: "hello" gives length 6 and 24
        // bytes, which fits the 128-byte inline buffer, while a 40-character string gives 41 × 4 =
        // 164 bytes and goes to the heap.
        int bufferSize = length * 4;
        sbyte* fixedBuffer = (sbyte*)((byte*)self + 4);

        AllocConversionBuffer((sbyte**)self, bufferSize, fixedBuffer, 128);
        bool failed = WideCharToMultiByte(nConvertCodePage, 0u, psz, length, *(sbyte**)self, bufferSize, null, null) == 0;
        // If the estimate was too small, the required size is queried with a null buffer and size
        // 0, the buffer is resized, and the conversion runs again. Any other error skips the
        // retry.
        if (failed && GetLastError() == 122u) // ERROR_INSUFFICIENT_BUFFER
        {
            bufferSize = WideCharToMultiByte(nConvertCodePage, 0u, psz, length, null, 0, null, null);
            AllocConversionBuffer((sbyte**)self, bufferSize, fixedBuffer, 128);
            failed = WideCharToMultiByte(nConvertCodePage, 0u, psz, length, *(sbyte**)self, bufferSize, null, null) == 0;
        }
        if (failed)
        {
            // A heap buffer is freed before throwing so the failed conversion leaks nothing. The
            // inline buffer needs no release.
            if (*(sbyte**)self != fixedBuffer)
            {
                free(*(sbyte**)self);
            }
            ThrowLastWin32Error();
        }
    }

    /// <summary>
    /// Makes *ppBuff point to a buffer of nLength elements. There are four cases: a heap buffer
    /// that must stay larger than the inline size is resized with _recalloc; a heap buffer that now
    /// fits inline is freed and swapped for the inline buffer; an inline buffer that is too small
    /// is replaced by a new calloc block; otherwise the inline buffer is kept.
    /// </summary>
    internal static unsafe void AllocConversionBuffer(sbyte** ppBuff, int nLength, sbyte* pszFixedBuffer, int nFixedBufferLength)
    {
        if (ppBuff == null)
        {
            ThrowHResult(-2147024809); // E_INVALIDARG
        }
        if (nLength < 0)
        {
            ThrowHResult(-2147024809); // E_INVALIDARG
        }
        if (pszFixedBuffer == null)
        {
            ThrowHResult(-2147024809); // E_INVALIDARG
        }

        if (*ppBuff != pszFixedBuffer)
        {
            if (nLength > nFixedBufferLength)
            {
                sbyte* newBuffer = (sbyte*)_recalloc(*ppBuff, (uint)nLength, 1u);
                if (newBuffer == null)
                {
                    ThrowHResult(-2147024882); // E_OUTOFMEMORY
                }
                *ppBuff = newBuffer;
            }
            else
            {
                free(*ppBuff);
                *ppBuff = pszFixedBuffer;
            }
        }
        else if (nLength > nFixedBufferLength)
        {
            *ppBuff = (sbyte*)calloc((uint)nLength, 1u);
        }
        else
        {
            *ppBuff = pszFixedBuffer;
        }

        // Only the calloc branch can reach this check with a null pointer, because the _recalloc
        // branch throws before it assigns.
        if (*ppBuff == null)
        {
            ThrowHResult(-2147024882); // E_OUTOFMEMORY
        }
    }

    internal static void ThrowLastWin32Error()
    {
        uint error = GetLastError();
        uint hr;
        // Zero, and values with the top bit set (already HRESULT-shaped), are passed through as
        // they are.
        if ((int)error <= 0)
        {
            hr = error;
        }
        else
        {
            // Wraps a Win32 code in a failure HRESULT with facility 7. Example: error 5 becomes
            // 0x80070005, and error 122 becomes 0x8007007A.
            hr = (error & 0xFFFFu) | 0x70000u | 0x80000000u;
        }
        ThrowHResult((int)hr);
    }

    internal static unsafe void DestroyStringStorage(std.dg._Bxty* self)
    {
    }

    internal static unsafe void DestroyContainer(std.dc* self)
    {
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    /// <summary>
    /// Returns memory for _Count items of _Sz bytes, or null when _Count is 0. The multiply is
    /// guarded by dividing first. Example: _Count 0x40000000 with _Sz 4 fails because uint.MaxValue
    /// / 4 is 0x3FFFFFFF, which is less than _Count.
    /// </summary>
    internal static unsafe void* Allocate(uint _Count, uint _Sz, [MarshalAs(UnmanagedType.U1)] bool _Try_aligned_allocation)
    {
        void* ptr = null;
        if (_Count != 0u)
        {
            if (uint.MaxValue / _Sz < _Count)
            {
                ThrowBadArrayNewLength();
            }

            uint size = _Count * _Sz;
            // Aligned allocation applies only to blocks of at least 4096 bytes; smaller ones come
            // straight from new.
            if (_Try_aligned_allocation && 4096u <= size)
            {
                // Adds 35 bytes of slack: 31 to round up to a 32-byte boundary plus 4 to store the
                // raw pointer. The check below catches the add wrapping past uint.MaxValue.
                uint blockSize = size + 35u;
                if (blockSize <= size)
                {
                    ThrowBadArrayNewLength();
                }
                void* raw = @new(blockSize);
                if (raw == null)
                {
                    _invalid_parameter_noinfo_noreturn();
                }
                // Example: raw 0x1004 plus 35 is 0x1027, and masking off the low 5 bits gives
                // 0x1020. The raw pointer is then stored at 0x101C, just before the returned block
                // and still inside the allocation.
                ptr = (void*)(((uint)raw + 35u) & 4294967264u);
                *((int*)ptr - 1) = (int)raw;
            }
            else
            {
                ptr = @new(size);
                if (ptr == null)
                {
                    _invalid_parameter_noinfo_noreturn();
                }
            }
        }
        return ptr;
    }

    internal static unsafe void DestroyStringStorage(std.df._Bxty* self)
    {
    }

    internal static unsafe void DestroyContainer(std.co* self)
    {
    }

    internal static void ThrowHResult(int hr)
    {
        // E_OUTOFMEMORY becomes an MFC memory exception. Every other HRESULT is raised as an OLE
        // exception that carries the code.
        if (hr == -2147024882) // E_OUTOFMEMORY
        {
            AfxThrowMemoryException();
        }
        else
        {
            AfxThrowOleException(hr);
        }
    }

    /// <summary>
    /// Converts a null-terminated UTF-16 string to a new UTF-8 buffer from xmlMalloc that the
    /// caller releases with xmlFree. Returns 0 on success or the Win32 error code; *pXMLValue holds
    /// the allocation even when an error is returned.
    /// </summary>
    internal static unsafe uint ConvertToXmlValue(XmlValueConverter* self, char* value, sbyte** pXMLValue)
    {
        uint error = 0u;
        char* end = value;
        while (*end != 0)
        {
            end++;
        }
        // The first guess is two bytes per UTF-16 unit plus one for the terminator. Example: "abc"
        // gets 7 bytes and needs 4. A single character that takes three UTF-8 bytes gets 3 bytes
        // but needs 4, so the first call fails with ERROR_INSUFFICIENT_BUFFER.
        uint size = (uint)((end - value) * 2 + 1);

        *pXMLValue = (sbyte*)xmlMalloc(size);
        // Passing -1 as the source length makes the conversion include the terminator and stop at
        // it.
        size = (uint)WideCharToMultiByte(65001u, 0u, value, -1, *pXMLValue, (int)size, null, null);
        if (size == 0u)
        {
            error = GetLastError();
            if (error == 122u) // ERROR_INSUFFICIENT_BUFFER
            {
                error = 0u;
                xmlFree(*pXMLValue);
                *pXMLValue = null;
                // With a zero-sized output the call returns the exact byte count required,
                // including the terminator, and that count sizes the second allocation.
                size = (uint)WideCharToMultiByte(65001u, 0u, value, -1, *pXMLValue, 0, null, null);
                *pXMLValue = (sbyte*)xmlMalloc(size);
                size = (uint)WideCharToMultiByte(65001u, 0u, value, -1, *pXMLValue, (int)size, null, null);
                if (size == 0u)
                {
                    error = GetLastError();
                }
            }
        }
        return error;
    }

    /// <summary>
    /// The reverse of ConvertToXmlValue: UTF-8 to a new UTF-16 buffer from xmlMalloc. It returns 0
    /// or the Win32 error code and has the same ownership rule for *value.
    /// </summary>
    internal static unsafe uint ConvertFromXmlValue(XmlValueConverter* self, byte* xmlValue, char** value)
    {
        uint error = 0u;
        byte* end = xmlValue;
        while (*end != 0)
        {
            end++;
        }
        // The byte count including the terminator is used as the UTF-16 unit capacity. UTF-8 never
        // needs more UTF-16 units than it has bytes.
        uint length = (uint)(end - xmlValue + 1);

        *value = (char*)xmlMalloc(length <= 2147483647u ? length * 2u : uint.MaxValue);
        length = (uint)MultiByteToWideChar(65001u, 0u, (sbyte*)xmlValue, -1, *value, (int)length);
        if (length == 0u)
        {
            error = GetLastError();
            if (error == 122u) // ERROR_INSUFFICIENT_BUFFER
            {
                error = 0u;
                xmlFree(*value);
                *value = null;
                length = (uint)MultiByteToWideChar(65001u, 0u, (sbyte*)xmlValue, -1, *value, 0);
                *value = (char*)xmlMalloc(length <= 2147483647u ? length * 2u : uint.MaxValue);
                length = (uint)MultiByteToWideChar(65001u, 0u, (sbyte*)xmlValue, -1, *value, (int)length);
                if (length == 0u)
                {
                    error = GetLastError();
                }
            }
        }
        return error;
    }

    internal static unsafe void A2WConversion_Release(ATL.CA2W* self)
    {
        char* buffer = *(char**)self;
        if (buffer != (char*)((byte*)self + 4))
        {
            free(buffer);
        }
    }

    internal static unsafe void A2WConversion_Init(ATL.CA2W* self, sbyte* psz, uint nCodePage)
    {
        if (psz == null)
        {
            *(char**)self = null;
            return;
        }

        sbyte* end = psz;
        while (*end != 0)
        {
            end++;
        }
        int length = (int)(end - psz) + 1;
        // A multibyte string never needs more UTF-16 units than it has bytes, so the byte count
        // including the terminator is the first capacity. The inline buffer holds 128 UTF-16
        // units.
        int bufferSize = length;
        char* fixedBuffer = (char*)((byte*)self + 4);

        AllocConversionBuffer((char**)self, bufferSize, fixedBuffer, 128);
        bool failed = MultiByteToWideChar(nCodePage, 0u, psz, length, *(char**)self, bufferSize) == 0;
        if (failed && GetLastError() == 122u) // ERROR_INSUFFICIENT_BUFFER
        {
            bufferSize = MultiByteToWideChar(nCodePage, 0u, psz, length, null, 0);
            AllocConversionBuffer((char**)self, bufferSize, fixedBuffer, 128);
            failed = MultiByteToWideChar(nCodePage, 0u, psz, length, *(char**)self, bufferSize) == 0;
        }
        if (failed)
        {
            if (*(char**)self != fixedBuffer)
            {
                free(*(char**)self);
            }
            ThrowLastWin32Error();
        }
    }

    /// <summary>
    /// UTF-16 version of the byte-buffer overload. Lengths count 2-byte elements, so the heap calls
    /// use an element size of 2.
    /// </summary>
    internal static unsafe void AllocConversionBuffer(char** ppBuff, int nLength, char* pszFixedBuffer, int nFixedBufferLength)
    {
        if (ppBuff == null)
        {
            ThrowHResult(-2147024809); // E_INVALIDARG
        }
        if (nLength < 0)
        {
            ThrowHResult(-2147024809); // E_INVALIDARG
        }
        if (pszFixedBuffer == null)
        {
            ThrowHResult(-2147024809); // E_INVALIDARG
        }

        if (*ppBuff != pszFixedBuffer)
        {
            if (nLength > nFixedBufferLength)
            {
                char* newBuffer = (char*)_recalloc(*ppBuff, (uint)nLength, 2u);
                if (newBuffer == null)
                {
                    ThrowHResult(-2147024882); // E_OUTOFMEMORY
                }
                *ppBuff = newBuffer;
            }
            else
            {
                free(*ppBuff);
                *ppBuff = pszFixedBuffer;
            }
        }
        else if (nLength > nFixedBufferLength)
        {
            *ppBuff = (char*)calloc((uint)nLength, 2u);
        }
        else
        {
            *ppBuff = pszFixedBuffer;
        }

        if (*ppBuff == null)
        {
            ThrowHResult(-2147024882); // E_OUTOFMEMORY
        }
    }

    internal static unsafe void DestroyObject(CObject* self)
    {
    }

    internal static unsafe void DestroyException(CException* self)
    {
    }

    internal static unsafe void ScalarDelete(void* p)
    {
        // Releases the object's memory with delete; it runs no destructor logic here.
        delete(p);
    }

    internal static unsafe void Stream_Destroy(std.basic_ostringstream* self)
    {
        OStringStream_Destroy((std.basic_ostringstream*)((byte*)self + 104));
        Ios_Destroy((std.basic_ios*)((byte*)self + 104));
    }

    internal static unsafe std.wstring* WString_Assign(std.wstring* self, char* _Ptr)
    {
        uint length;
        // Counts UTF-16 units up to, but not counting, the terminator and hands the string to the
        // counted assign overload. An empty string gives length 0.
        if (*_Ptr == 0)
        {
            length = 0u;
        }
        else
        {
            char* end = _Ptr;
            while (*end != 0)
            {
                end++;
            }
            length = (uint)(end - _Ptr);
        }
        return WString_Assign(self, _Ptr, length);
    }

    internal static unsafe std.string_iterator* String_Begin(std.basic_string* self, std.string_iterator* result)
    {
        sbyte* data;
        // The field at offset 20 is the capacity. At 16 or more, the characters live on the heap
        // and the first word points to them; below 16 they are stored inline in the object's first
        // 16 bytes.
        if (16u <= *(uint*)((byte*)self + 20))
        {
            data = *(sbyte**)self;
        }
        else
        {
            data = (sbyte*)self;
        }
        *(sbyte**)result = data;
        return result;
    }

    internal static unsafe void StringBuffer_Tidy(std.basic_stringbuf* self)
    {
        std.basic_streambuf* buffer = (std.basic_streambuf*)self;
        // Bit 0 of the word at offset 60 marks a buffer this object allocated. Only then is it
        // deallocated, with its size taken from the put area's end if there is one, or the get
        // area's end otherwise.
        if ((*(int*)((byte*)self + 60) & 1) != 0)
        {
            sbyte* end = Streambuf_pptr(buffer) != null ? Streambuf_epptr(buffer) : Streambuf_egptr(buffer);
            uint size = (uint)(end - Streambuf_eback(buffer));
            Deallocate((void*)Streambuf_eback(buffer), size, 1u);
        }
        // Both areas are reset and bit 0 is cleared, so a second tidy call frees nothing.
        Streambuf_setg(buffer, null, null, null);
        Streambuf_setp(buffer, null, null);
        *(int*)((byte*)self + 56) = 0;
        *(int*)((byte*)self + 60) &= -2;
    }

    /// <summary>
    /// Maps mode bits to state bits: a missing 1 sets 4, a missing 2 sets 2, 8 maps to 8, and 4
    /// maps to 16. Example: mode 1 gives state 2, and mode 3 gives state 0.
    /// </summary>
    internal static unsafe int StringBuffer_GetState(std.basic_stringbuf* self, int _Mode)
    {
        int state = 0;
        if ((_Mode & 1) == 0)
        {
            state |= 4;
        }
        if ((_Mode & 2) == 0)
        {
            state |= 2;
        }
        if ((_Mode & 8) != 0)
        {
            state |= 8;
        }
        if ((_Mode & 4) != 0)
        {
            state |= 16;
        }
        return state;
    }

    internal static unsafe void String_MoveFrom(std.basic_string* self, std.basic_string* _Right)
    {
        // A source with capacity below 16 stores its text inline, so size + 1 bytes, including the
        // terminator, are copied. Example: size 5 copies 6 bytes.
        if (*(uint*)((byte*)_Right + 20) < 16u)
        {
            uint count = (uint)(*(int*)((byte*)_Right + 16) + 1);
            if (count != 0u)
            {
                memmove(self, _Right, count);
            }
        }
        else
        {
            // A heap-backed source hands over its pointer, and the source pointer is zeroed so
            // only the destination owns that memory.
            if (self != null)
            {
                *(int*)self = *(int*)_Right;
            }
            *(int*)_Right = 0;
        }
        *(int*)((byte*)self + 16) = *(int*)((byte*)_Right + 16);
        *(int*)((byte*)self + 20) = *(int*)((byte*)_Right + 20);
        // Size and capacity are copied before the source is tidied, which puts the source back
        // into an empty state.
        String_Tidy(_Right, false, 0u);
    }

    internal static unsafe std.basic_string* String_Assign(std.basic_string* self, std.basic_string* _Right)
    {
        // Self-assignment is skipped. Otherwise the whole of _Right, from position 0 to npos, is
        // copied.
        if (self != _Right)
        {
            String_Assign(self, _Right, 0u, StringNpos);
        }
        return self;
    }

    [SecuritySafeCritical]
    internal static unsafe IManagedRadioBussinessLogic GetBussinessLogic(ManagedRadioBussinessLogicRoot* ptr) { return (IManagedRadioBussinessLogic)((GCHandle)(new IntPtr(*(int*)ptr))).Target; }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ManagedRadioBussinessLogicRoot* SetBussinessLogic(ManagedRadioBussinessLogicRoot* ptr, IManagedRadioBussinessLogic bl) { GCHandle handle = (GCHandle)(new IntPtr(*(int*)ptr)); handle.Target = bl; return ptr; }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeBussinessLogic(ManagedRadioBussinessLogicRoot* ptr) { ((GCHandle)(new IntPtr(*(int*)ptr))).Free(); *(int*)ptr = 0; }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ManagedRadioBussinessLogicRoot* CreateBussinessLogic(ManagedRadioBussinessLogicRoot* ptr) { *(int*)ptr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToPointer(); return ptr; }

    internal static unsafe void StringVector_Tidy(std.vector* self)
    {
        // An empty vector has a null first pointer, and nothing is freed.
        if (*(int*)self != 0)
        {
            ATL.CString* first = *(ATL.CString**)self;
            ATL.CString* last = *(ATL.CString**)((byte*)self + 4);
            // Each element is a 4-byte CString, so the walk steps by 4 bytes from the first
            // pointer to the last pointer.
            for (ATL.CString* item = first; item != last; item = (ATL.CString*)((byte*)item + 4))
            {
                CString_Destroy(item);
            }

            // Capacity in elements is (end of storage − first) / 4. Example: first 0x1000 and end
            // 0x1010 give 4. All three pointers are then zeroed so a later tidy does nothing.
            uint capacity = (uint)((*(int*)((byte*)self + 8) - *(int*)self) >> 2);
            Deallocate(first, capacity, 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    internal static unsafe void FormatString_Destroy(CFormatString* self)
    {
        CString_Destroy((ATL.CString*)self);
    }

    [SecuritySafeCritical]
    internal static unsafe IManagedRadioBussinessLogic DereferenceBussinessLogic(ManagedRadioBussinessLogicRoot* ptr) { return (IManagedRadioBussinessLogic)((GCHandle)(new IntPtr(*(int*)ptr))).Target; }

    internal static unsafe CRuntimeClass* DlgStation_GetBaseClass()
    {
        return CPropertyPage_GetThisClass();
    }

    internal static unsafe void DlgStation_DoDataExchange(CDlgStation* self, CDataExchange* pDX)
    {
        // Binds control IDs to members: two controls at offsets 168 and 336, text strings at 464,
        // 476 and 468, and an int at 472.
        DDX_Control(pDX, 2094, (CWnd*)((byte*)self + 168));
        DDX_Control(pDX, 5050, (CWnd*)((byte*)self + 336));
        DDX_Text(pDX, 5053, (ATL.CString*)((byte*)self + 464));
        DDX_Text(pDX, 5054, (int*)((byte*)self + 472));
        DDX_Text(pDX, 5048, (ATL.CString*)((byte*)self + 476));
        DDX_Text(pDX, 5051, (ATL.CString*)((byte*)self + 468));
    }

    internal static unsafe AFX_MSGMAP* DlgStation_GetMessageMap(CDlgStation* self)
    {
        return DlgStation_GetThisMessageMap();
    }

    internal static unsafe void DlgStation_SetStation(CDlgStation* self, CShoutcastItem* psh)
    {
        // A null station changes nothing. Otherwise the station's first CString and the int at its
        // offset 4 are copied into the dialog, and UpdateData(FALSE) pushes them to the controls.
        if (psh != null)
        {
            CString_Assign((ATL.CString*)((byte*)self + 464), (ATL.CString*)psh);
            *(int*)((byte*)self + 472) = *(int*)((byte*)psh + 4);
            CWnd_UpdateData((CWnd*)self, 0);
        }
    }

    internal static unsafe void DlgStation_UpdateControls(CDlgStation* self)
    {
        // The message text at offset 468 is cleared and only refilled from string resource 5056
        // when the combo box at offset 168 has no selection; CB_GETCURSEL returns -1 in that case.
        CSimpleString_Empty((ATL.CSimpleString*)((byte*)self + 468));
        HWND__* combo = *(HWND__**)((byte*)self + 168 + 32);
        if (SendMessageW(combo, 327u, 0u, 0) == -1) // CB_GETCURSEL
        {
            CString_LoadString((ATL.CString*)((byte*)self + 468), 5056u);
        }
        // Control 1 is enabled only while the int at offset 480 is nonzero.
        if (*(int*)((byte*)self + 480) == 0)
        {
            CWnd_EnableWindow(CWnd_GetDlgItem((CWnd*)self, 1), 0);
        }
        else
        {
            CWnd_EnableWindow(CWnd_GetDlgItem((CWnd*)self, 1), 1);
        }
        CWnd_UpdateData((CWnd*)self, 0);
    }

    internal static unsafe void DlgStation_OnControlChanged(CDlgStation* self)
    {
        // Both notifications refresh the dialog state in the same way.
        DlgStation_UpdateControls(self);
    }

    internal static unsafe void DlgStation_OnControlUpdated(CDlgStation* self)
    {
        DlgStation_UpdateControls(self);
    }

    internal static unsafe void Stream_Destroy(std.basic_stringstream* self)
    {
        StringStream_Destroy((std.basic_stringstream*)((byte*)self + 80));
        Ios_Destroy((std.basic_ios*)((byte*)self + 80));
    }

    internal static unsafe void delete(void* ptr, void* place)
    {
    }

    /// <summary>
    /// Compares bytes as unsigned values over the shorter length. If all compared bytes match, the
    /// shorter string sorts first. Example: "ab" against "abc" returns -1, and "b" against "abc"
    /// returns 1.
    /// </summary>
    internal static unsafe int CompareStrings(sbyte* _Left, uint _Left_size, sbyte* _Right, uint _Right_size)
    {
        uint count = _Left_size < _Right_size ? _Left_size : _Right_size;
        int result = 0;
        for (uint i = 0u; i < count; i++)
        {
            byte left = (byte)_Left[i];
            byte right = (byte)_Right[i];
            if (left < right)
            {
                result = -1;
                break;
            }
            if (left > right)
            {
                result = 1;
                break;
            }
        }

        if (result != 0)
        {
            return result;
        }
        if (_Left_size < _Right_size)
        {
            return -1;
        }
        if (_Left_size > _Right_size)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Every field starts at int.MaxValue. The 64-bit fields at offsets 24 and 32 get that value
    /// widened, and the 4 bytes at offset 20 are not written.
    /// </summary>
    internal static unsafe Fingerprint.FingerprintCutInformation* FingerprintCutInformation_Init(Fingerprint.FingerprintCutInformation* info)
    {
        *(int*)info = int.MaxValue;
        *(int*)((byte*)info + 4) = int.MaxValue;
        *(int*)((byte*)info + 8) = int.MaxValue;
        *(int*)((byte*)info + 12) = int.MaxValue;
        *(int*)((byte*)info + 16) = int.MaxValue;
        *(long*)((byte*)info + 24) = int.MaxValue;
        *(long*)((byte*)info + 32) = int.MaxValue;
        return info;
    }

    internal static unsafe CRadioPlaylistImpl* RadioPlaylistImpl_Construct(CRadioPlaylistImpl* self, CDecoderManager* dm)
    {
        *(CDecoderManager**)self = dm;
        CString_Construct((ATL.CString*)((byte*)self + 4));
        return self;
    }

    internal static unsafe void RipPage_OnSize(CRipPage* self, int cx, int cy)
    {
        // After default handling, the whole client area is invalidated without erasing and
        // repainted at once, so the page redraws right after every resize.
        CWnd_Default((CWnd*)self);
        HWND__* hwnd = *(HWND__**)((byte*)self + 32);
        InvalidateRect(hwnd, null, 0);
        UpdateWindow(hwnd);
    }

    internal static unsafe CRuntimeClass* RipPage_GetBaseClass()
    {
        return CPropertyPage_GetThisClass();
    }

    internal static unsafe AFX_MSGMAP* RipPage_GetMessageMap(CRipPage* self)
    {
        return RipPage_GetThisMessageMap();
    }

    internal static unsafe void RipPage_Shutdown(CRipPage* self)
    {
        // Teardown order: stop ripping and timers, reset the data model's button to Start, and
        // unregister the page's listener interface at offset 168 from the history, spy and panel
        // configs. Only then are the config section closed, OnDestroy run and the radio playlist
        // released.
        StopAllRipping();
        RipPage_KillTimers((CWnd*)self);
        GetDataModel((RadioDataModelRoot*)((byte*)self + 188)).RippingButtonState = EnumRippingButtonState.Start;

        IRSConfigListener* listener = self != null ? (IRSConfigListener*)((byte*)self + 168) : null;
        RemoveHistoryConfigListener(listener);
        RemoveSpyConfigListener(listener);
        RemovePanelConfigListener(listener);

        CloseConfigSection(*(int*)((byte*)self + 176));
        PropertyPage_OnDestroy(self);
        ReleaseRadioPlaylist();
    }

    internal static unsafe void RipPage_SetMute(CRipPage* self, [MarshalAs(UnmanagedType.U1)] bool muted)
    {
        // Muting sends 0 to the decoder but leaves the stored volume at offset 200 unchanged, so
        // unmuting restores the last set level.
        int volume = muted ? 0 : *(int*)((byte*)self + 200);
        DecoderManager_SetVolume((CDecoderManager*)((byte*)self + 204), volume);
    }

    internal static unsafe void RipPage_SetVolume(CRipPage* self, int iNewVol)
    {
        *(int*)((byte*)self + 200) = iNewVol;
        DecoderManager_SetVolume((CDecoderManager*)((byte*)self + 204), *(int*)((byte*)self + 200));
    }

    internal static unsafe int RipPage_OnEraseBackground(CRipPage* self, CDC* pDC)
    {
        return CWnd_Default((CWnd*)self);
    }

    internal static unsafe int RipPage_OnPlayBuffer(CRipPage* self, uint wParam, int lParam)
    {
        // wParam carries the buffer pointer. This handler owns it: the buffer is destroyed and
        // deleted whether or not it was played, and while the pause flag at offset 180 is set it
        // is dropped unplayed.
        MP3_BUFFER* buffer = (MP3_BUFFER*)wParam;
        if (*((byte*)self + 180) == 0)
        {
            DecoderManager_PlayBuffer((CDecoderManager*)((byte*)self + 204), buffer);
        }
        if (buffer != null)
        {
            MP3Buffer_Destroy(buffer);
            delete(buffer, (uint)sizeof(MP3_BUFFER));
        }
        return 0;
    }

    internal static unsafe void RipPage_SetPause(CRipPage* self, [MarshalAs(UnmanagedType.U1)] bool pause)
    {
        *(bool*)((byte*)self + 180) = pause;
        DecoderManager_SetPause((CDecoderManager*)((byte*)self + 204), *((byte*)self + 180) != 0);
    }

    internal static unsafe void RipPage_StopDecoder(CRipPage* self)
    {
        DecoderManager_Stop((CDecoderManager*)((byte*)self + 204));
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeGCHandleIntPtr(IntPtrRoot* ptr)
    {
        ((GCHandle)(new IntPtr(*(int*)ptr))).Free();
        *(int*)ptr = 0;
    }

    [SecuritySafeCritical]
    internal static unsafe IRadioDataModel GetDataModel(RadioDataModelRoot* ptr)
    {
        // Reads the data model behind the slot's GCHandle; RipPage_Shutdown uses it to reset the
        // ripping button state.
        return (IRadioDataModel)((GCHandle)(new IntPtr(*(int*)ptr))).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeDataModel(RadioDataModelRoot* ptr)
    {
        ((GCHandle)(new IntPtr(*(int*)ptr))).Free();
        *(int*)ptr = 0;
    }

    internal static unsafe std.wstring* WString_Assign(std.wstring* self, std.wstring* _Right)
    {
        if (self != _Right)
        {
            // Same self-assignment guard and whole-string copy as the narrow String_Assign.
            WString_Assign(self, _Right, 0u, WStringNpos);
        }
        return self;
    }

    internal static unsafe void ConverterFileProperties_Destroy(ConverterDefs.ConverterFileProperties* self)
    {
        CString_Destroy((ATL.CString*)self);
    }

    internal static unsafe void SharedPtr_Release(boost.shared_ptr* self)
    {
        // The shared count sits at offset 4. A zero count means there is no control block, and
        // nothing is released.
        boost.detail.shared_count* count = (boost.detail.shared_count*)((byte*)self + 4);
        if (*(int*)count != 0)
        {
            SharedCount_Release(*(int*)count);
        }
    }

    internal static IEncoder.ECustomFormat EncodeType_to_ECustomFormat(AutoRipFileProperties.EncodeType et)
    {
        // Only Mp3 and Aac have encoder formats; every other encode type maps to Unknown.
        switch (et)
        {
            case AutoRipFileProperties.EncodeType.Mp3:
                return IEncoder.ECustomFormat.Mp3;

            case AutoRipFileProperties.EncodeType.Aac:
                return IEncoder.ECustomFormat.Aac;

            default:
                return IEncoder.ECustomFormat.Unknown;
        }
    }

    internal static unsafe void List_FreeHead(std.list* self)
    {
        std.list_node* head = *(std.list_node**)self;
        // List nodes are 12 bytes. The head node is freed here without touching its payload.
        Deallocate(head, 1u, 12u);
    }

    internal static unsafe void List_FreeNode(std.list* self, std.list_node* _Pnode)
    {
        // The node's CString payload at offset 8 is destroyed before the 12-byte node is freed.
        CString_Destroy((ATL.CString*)((byte*)_Pnode + 8));
        Deallocate(_Pnode, 1u, 12u);
    }

    internal static unsafe void RipperDllApp_Destroy(CRipperDllApp* app)
    {
        CWinApp_Destroy((CWinApp*)app);
    }

    internal static unsafe int RipperDllApp_ProcessWndProcException(CRipperDllApp* app, CException* exception, tagMSG* pMsg)
    {
        // Passes the exception and message straight to the base CWinApp handling.
        return CWinApp_ProcessWndProcException(exception, pMsg);
    }

    internal static unsafe uint WinApp_GetInterval(CWinApp* app)
    {
        // Returns a fixed 5000 and does not read app.
        return 5000u;
    }

    internal static unsafe void* WinApp_GetParameter(CWinApp* app)
    {
        return null;
    }

    internal static unsafe uint WinApp_GetFlags(CWinApp* app)
    {
        return 0u;
    }

    internal static unsafe int WinApp_HasFlag32(CWinApp* app)
    {
        // These return the masked bit itself, 32, 16 or 8, not 1, so callers should test for
        // nonzero.
        return *(int*)((byte*)app + 172) & 32;
    }

    internal static unsafe int WinApp_HasFlag16(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 16;
    }

    internal static unsafe int WinApp_HasFlag8(CWinApp* app)
    {
        return *(int*)((byte*)app + 172) & 8;
    }
}
