[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/** Native objects for the tests, on the stand-in heap. */
static unsafe class Native
{
    public static ATL.CString* Str(string text)
    {
        // A CString here is a single four-byte slot.
        var str = (ATL.CString*)Module1.@new(4u);
        fixed (char* p = text)
        {
            Module1.CString_Assign(str, p);
        }
        return str;
    }

    public static string Text(void* str) { return new string(Module1.CSimpleString_GetString((ATL.CSimpleString*)str)); }

    public static byte* Block(uint size) { return (byte*)Module1.@new(size); }
}
