// Stand-in for the Win32 API that the native module calls: text conversion, a message queue and timer table that a
// caller can read back, files, critical sections and pointer encoding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

[StructLayout(LayoutKind.Sequential)]
public struct HWND__ { public int unused; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct tagMSG
{
    public HWND__* hwnd;
    public uint message;
    public nuint wParam;
    public nint lParam;
    public uint threadId;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct _RTL_CRITICAL_SECTION { }

/** State of the Win32 stand-in. */
internal static class Win32
{
    /** Messages posted to threads and windows, oldest first. */
    public static readonly List<tagMSG> Posted = new List<tagMSG>();

    /** Running timers: id to elapse in ms. */
    public static readonly Dictionary<uint, uint> Timers = new Dictionary<uint, uint>();

    /** Last id given to a timer without a window. */
    public static uint LastTimerId;

    /** What a window answers to SendMessage: (window, message) to result. */
    public static readonly Dictionary<(nint, uint), int> Replies = new Dictionary<(nint, uint), int>();

    [ThreadStatic]
    public static uint LastError;

    /** The ANSI code page (CP_ACP) is Windows' Western page. */
    public static Encoding GetEncoding(uint codePage)
    {
        // This stub gives ISO-8859-1 for every code page except 65001. Windows uses the system's
        // ANSI code page for CP_ACP, and that page can differ from ISO-8859-1 in the 0x80–0x9F
        // range.
        return codePage == 65001u ? new UTF8Encoding(false) : Encoding.GetEncoding(28591);
    }
}

partial class Module1
{
    internal static uint GetLastError() { return Win32.LastError; }

    internal static unsafe int WideCharToMultiByte(uint codePage, uint flags, char* src, int srcLen, sbyte* dst, int dstLen, sbyte* defaultChar, int* usedDefault)
    {
        if (srcLen < 0)
            srcLen = new string(src).Length + 1;
        var encoding = Win32.GetEncoding(codePage);
        int needed = encoding.GetByteCount(src, srcLen);
        if (dstLen == 0)
            return needed;
        if (needed > dstLen)
        {
            Win32.LastError = 122u;
            return 0;
        }
        return encoding.GetBytes(src, srcLen, (byte*)dst, dstLen);
    }

    internal static unsafe int MultiByteToWideChar(uint codePage, uint flags, sbyte* src, int srcLen, char* dst, int dstLen)
    {
        if (srcLen < 0)
            for (srcLen = 1; src[srcLen - 1] != 0; srcLen++) { }
        var encoding = Win32.GetEncoding(codePage);
        int needed = encoding.GetCharCount((byte*)src, srcLen);
        if (dstLen == 0)
            return needed;
        if (needed > dstLen)
        {
            Win32.LastError = 122u;
            return 0;
        }
        return encoding.GetChars((byte*)src, srcLen, dst, dstLen);
    }

    internal static unsafe int PostThreadMessageW(uint threadId, uint message, uint wParam, int lParam)
    {
        // This stub always reports success and queues the message even for a thread id that does
        // not exist. Win32 fails in that case.
        Win32.Posted.Add(new tagMSG { threadId = threadId, message = message, wParam = wParam, lParam = lParam });
        return 1;
    }

    internal static unsafe int PostThreadMessageW(uint threadId, uint message, uint wParam, void* lParam)
    {
        return PostThreadMessageW(threadId, message, wParam, (int)lParam);
    }

    internal static unsafe int SendMessageW(HWND__* hWnd, uint message, uint wParam, int lParam)
    {
        Win32.Replies.TryGetValue(((nint)hWnd, message), out int result);
        return result;
    }

    internal static unsafe int InvalidateRect(HWND__* hWnd, void* rect, int erase) { return hWnd != null ? 1 : 0; }

    internal static unsafe int UpdateWindow(HWND__* hWnd) { return hWnd != null ? 1 : 0; }

    internal static uint SetTimer(nint hWnd, uint id, uint elapse, nint timerProc)
    {
        // A timer without a window gets a new id; the one asked for is ignored.
        if (hWnd == 0)
            id = ++Win32.LastTimerId;
        Win32.Timers[id] = elapse;
        return id;
    }

    internal static int KillTimer(nint hWnd, uint id) { return Win32.Timers.Remove(id) ? 1 : 0; }

    internal static unsafe int DeleteFileW(char* fileName)
    {
        try
        {
            string path = new string(fileName);
            // A missing file returns 0 here without setting LastError. Win32 sets
            // ERROR_FILE_NOT_FOUND.
            if (!File.Exists(path))
                return 0;
            File.Delete(path);
            return 1;
        }
        catch (IOException)
        {
            Win32.LastError = 32u; // ERROR_SHARING_VIOLATION
            return 0;
        }
        catch (UnauthorizedAccessException)
        {
            Win32.LastError = 5u; // ERROR_ACCESS_DENIED
            return 0;
        }
    }

    internal static unsafe bool FileExists(ATL.CString* path) { return File.Exists(GetText(path)); }

    internal static void Sleep(uint ms) { System.Threading.Thread.Sleep((int)ms); }

    internal static unsafe int InitializeCriticalSectionAndSpinCount(_RTL_CRITICAL_SECTION* section, uint spinCount) { return 1; }

    /// <summary>
    /// Here both calls return the pointer unchanged. Win32 mixes the pointer with a per-process
    /// secret, so the encoded value differs from the raw one.
    /// </summary>
    internal static unsafe void* EncodePointer(void* p) { return p; }

    internal static unsafe void* DecodePointer(void* p) { return p; }

    internal static unsafe void* GetCurrentProcess() { return (void*)(-1); }

    internal static unsafe int TerminateProcess(void* process, uint exitCode)
    {
        Environment.Exit((int)exitCode);
        return 1;
    }
}
