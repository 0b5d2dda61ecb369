// Stand-in for Microsoft ATL: CString (4 bytes: a pointer to its UTF-16 text on the native heap, 0 when empty),
// its conversion classes, and the string table that CString::LoadString reads (RipperDll.strings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CSimpleString { }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CAtlString { }

    /** CW2A: pointer to the converted text, then a 128-byte fixed buffer at +4. */
    [StructLayout(LayoutKind.Sequential, Size = 132)]
    public struct CW2A { }

    /** CA2W: pointer to the converted text, then a 128-character fixed buffer at +4. */
    [StructLayout(LayoutKind.Sequential, Size = 260)]
    public struct CA2W { }
}

partial class Module1
{
    static unsafe char* s_empty;
    static Dictionary<uint, string> s_stringTable;

    static unsafe void SetText(void* str, string text)
    {
        void* old = (void*)(nint)(*(int*)str);
        int block = 0;
        if (!string.IsNullOrEmpty(text))
        {
            char* p = (char*)NativeHeap.Alloc((uint)(text.Length + 1) * 2u);
            for (int i = 0; i < text.Length; i++)
                p[i] = text[i];
            block = (int)p;
        }
        *(int*)str = block;
        NativeHeap.Free(old);
    }

    static unsafe string GetText(void* str)
    {
        return new string(CSimpleString_GetString((ATL.CSimpleString*)str));
    }

    /** CString::operator= */
    internal static unsafe void CString_Assign(ATL.CString* dst, ATL.CString* src) { if (dst != src) SetText(dst, GetText(src)); }

    internal static unsafe void CString_Assign(ATL.CString* dst, char* text) { SetText(dst, new string(text)); }

    /** CString::~CString */
    internal static unsafe void CString_Destroy(ATL.CString* str) { SetText(str, null); }

    /** CString::CString() and CString::CString(const CString&) */
    internal static unsafe void CString_Construct(ATL.CString* str) { *(int*)str = 0; }

    /// <summary>
    /// Copies the text into a block of its own, where ATL's copy constructor shares one
    /// reference-counted buffer between both strings.
    /// </summary>
    internal static unsafe void CString_Construct(ATL.CString* dst, ATL.CString* src) { *(int*)dst = 0; SetText(dst, GetText(src)); }

    /** CString::GetString */
    internal static unsafe char* CSimpleString_GetString(ATL.CSimpleString* str)
    {
        if (*(int*)str != 0)
            return (char*)(nint)(*(int*)str);
        if (s_empty == null)
            s_empty = (char*)NativeHeap.Alloc(2u);
        return s_empty;
    }

    /** CString::Empty */
    internal static unsafe void CSimpleString_Empty(ATL.CSimpleString* str) { SetText(str, null); }

    /** CString::Compare */
    internal static unsafe int CString_Compare(ATL.CString* str, char* text)
    {
        return string.CompareOrdinal(GetText(str), new string(text));
    }

    /** CString::LoadString: the module's string table. */
    internal static unsafe int CString_LoadString(ATL.CString* str, uint id)
    {
        if (s_stringTable == null)
        {
            var table = new Dictionary<uint, string>();
            using (var reader = new StreamReader(typeof(Module1).Assembly.GetManifestResourceStream("RipperDll.strings")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        table[uint.Parse(line.Substring(0, eq))] = line.Substring(eq + 1);
                }
            }
            s_stringTable = table;
        }
        if (!s_stringTable.TryGetValue(id, out var text))
            return 0;
        SetText(str, text);
        return 1;
    }
}
