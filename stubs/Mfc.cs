// Stand-in for Microsoft MFC as the native module uses it: archives that really store and load bytes, dialog data
// exchange over a table of control texts, child windows, runtime classes, message maps and the exceptions it throws.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct CWnd
{
    [FieldOffset(32)] public HWND__* m_hWnd;
}

[StructLayout(LayoutKind.Sequential, Size = 184)]
public struct CWinApp { }

[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct CWinThread { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CDC { }

[StructLayout(LayoutKind.Explicit, Size = 8)]
public unsafe struct CDataExchange
{
    [FieldOffset(0)] public int m_bSaveAndValidate;
    [FieldOffset(4)] public CWnd* m_pDlgWnd;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct CRuntimeClass
{
    public char* m_lpszClassName;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct AFX_MSGMAP
{
    public CRuntimeClass* pOwner;
}

/** CArchive: m_nMode at +24 (1 = load); the stand-in keeps its bytes on the native heap. */
[StructLayout(LayoutKind.Explicit, Size = 64)]
public unsafe struct CArchive
{
    [FieldOffset(0)] public int m_pData;
    [FieldOffset(4)] public uint m_nSize;
    [FieldOffset(8)] public uint m_nPos;
    [FieldOffset(24)] public int m_nMode;
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct CObject { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CException { }

[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct CSingleLock
{
    [FieldOffset(12)] public int m_bAcquired;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct CCriticalSection { }

public struct CStringList
{
    /** Node of a CStringList: pNext at 0, pPrev at 4, the string at 8. */
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public struct CNode { }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct __POSITION { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct CFormatString { }

[StructLayout(LayoutKind.Sequential, Size = 18)]
public struct tWAVEFORMATEX { }

/** State of the MFC stand-in. */
internal static unsafe class Mfc
{
    /** Window text of each dialog control: (dialog, control id) to text. */
    public static readonly Dictionary<(nint, int), string> ControlText = new Dictionary<(nint, int), string>();

    /** Controls subclassed by DDX_Control: (dialog, control id) to the CWnd. */
    public static readonly Dictionary<(nint, int), nint> Controls = new Dictionary<(nint, int), nint>();

    /** Enabled state of each window set by EnableWindow. */
    public static readonly Dictionary<nint, bool> Enabled = new Dictionary<nint, bool>();

    static readonly Dictionary<string, nint> s_classes = new Dictionary<string, nint>();
    static int s_nextWindow = 0x1000;

    /// <summary>
    /// Handles are only counter values stepping by 4 from 0x1000 (the first is 0x1004), and no
    /// window exists behind them.
    /// </summary>
    public static HWND__* NewWindowHandle() { return (HWND__*)(s_nextWindow += 4); }

    public static CRuntimeClass* RuntimeClass(string name)
    {
        if (!s_classes.TryGetValue(name, out var p))
        {
            var rc = (CRuntimeClass*)NativeHeap.Alloc((uint)sizeof(CRuntimeClass));
            rc->m_lpszClassName = (char*)Marshal.StringToHGlobalUni(name);
            s_classes[name] = p = (nint)rc;
        }
        return (CRuntimeClass*)p;
    }

    public static AFX_MSGMAP* MessageMap(string owner)
    {
        var map = (AFX_MSGMAP*)NativeHeap.Alloc((uint)sizeof(AFX_MSGMAP));
        map->pOwner = RuntimeClass(owner);
        return map;
    }
}

partial class Module1
{
    /** CArchive::Write */
    internal static unsafe void CArchive_Write(CArchive* ar, void* buffer, uint count)
    {
        if (ar->m_nPos + count > ar->m_nSize)
        {
            uint size = ar->m_nPos + count;
            ar->m_pData = (int)_recalloc((void*)(nint)ar->m_pData, size, 1u);
            ar->m_nSize = size;
        }
        memmove((void*)(nint)(ar->m_pData + ar->m_nPos), buffer, count);
        ar->m_nPos += count;
    }

    /** CArchive::Read: the bytes left, at most count. */
    internal static unsafe uint CArchive_Read(CArchive* ar, void* buffer, uint count)
    {
        uint left = ar->m_nSize - ar->m_nPos;
        uint n = count < left ? count : left;
        memmove(buffer, (void*)(nint)(ar->m_pData + ar->m_nPos), n);
        ar->m_nPos += n;
        return n;
    }

    /// <summary>
    /// MFC throws a CInvalidArgException object here, and this stub throws a .NET ArgumentException
    /// instead.
    /// </summary>
    internal static void AfxThrowInvalidArgException() { throw new ArgumentException("CInvalidArgException"); }

    internal static unsafe void AfxThrowArchiveException(int cause, char* fileName)
    {
        // MFC throws a CArchiveException that holds the cause and the file name, and this stub
        // throws an IOException with the cause as its HResult and ignores fileName.
        throw new System.IO.IOException("CArchiveException, cause " + cause, cause);
    }

    internal static void AfxThrowMemoryException() { throw new OutOfMemoryException(); }

    internal static void AfxThrowOleException(int hr) { throw new COMException("COleException", hr); }

    internal static unsafe void DDX_Control(CDataExchange* pDX, int id, CWnd* control)
    {
        Mfc.Controls[((nint)pDX->m_pDlgWnd, id)] = (nint)control;
        // MFC's DDX_Control subclasses the real dialog item, and this stub only records the CWnd
        // and gives it a made-up handle if it has none.
        if (control->m_hWnd == null)
            control->m_hWnd = Mfc.NewWindowHandle();
    }

    internal static unsafe void DDX_Text(CDataExchange* pDX, int id, ATL.CString* value)
    {
        var key = ((nint)pDX->m_pDlgWnd, id);
        if (pDX->m_bSaveAndValidate != 0)
            SetText(value, Mfc.ControlText.TryGetValue(key, out var text) ? text : null);
        else
            Mfc.ControlText[key] = GetText(value);
    }

    internal static unsafe void DDX_Text(CDataExchange* pDX, int id, int* value)
    {
        var key = ((nint)pDX->m_pDlgWnd, id);
        // On save, a control with no text gives 0 and non-numeric text makes int.Parse throw
        // FormatException, where MFC shows a message and fails the exchange.
        if (pDX->m_bSaveAndValidate != 0)
            *value = Mfc.ControlText.TryGetValue(key, out var text) ? int.Parse(text) : 0;
        else
            Mfc.ControlText[key] = (*value).ToString();
    }

    /** CWnd::GetDlgItem */
    internal static unsafe CWnd* CWnd_GetDlgItem(CWnd* parent, int id)
    {
        // MFC returns null for an id with no control, and this stub never does: it creates a new
        // CWnd and keeps it for later calls.
        if (!Mfc.Controls.TryGetValue(((nint)parent, id), out var child))
        {
            var wnd = (CWnd*)NativeHeap.Alloc((uint)sizeof(CWnd));
            wnd->m_hWnd = Mfc.NewWindowHandle();
            Mfc.Controls[((nint)parent, id)] = child = (nint)wnd;
        }
        return (CWnd*)child;
    }

    /** CWnd::EnableWindow */
    internal static unsafe int CWnd_EnableWindow(CWnd* wnd, int enable)
    {
        bool wasDisabled = Mfc.Enabled.TryGetValue((nint)wnd, out var enabled) && !enabled;
        Mfc.Enabled[(nint)wnd] = enable != 0;
        return wasDisabled ? 1 : 0;
    }

    /** CWnd::UpdateData: the dialog's data exchange runs from the window's own class, which the stand-in does not have. */
    internal static unsafe int CWnd_UpdateData(CWnd* wnd, int saveAndValidate) { return 1; }

    /** CWnd::Default */
    internal static unsafe int CWnd_Default(CWnd* wnd) { return 0; }

    /** RUNTIME_CLASS(CPropertyPage) */
    internal static unsafe CRuntimeClass* CPropertyPage_GetThisClass() { return Mfc.RuntimeClass("CPropertyPage"); }

    /** RUNTIME_CLASS(CWinThread) */
    internal static unsafe CRuntimeClass* CWinThread_GetThisClass() { return Mfc.RuntimeClass("CWinThread"); }

    internal static unsafe AFX_MSGMAP* DlgStation_GetThisMessageMap() { return Mfc.MessageMap("CDlgStation"); }

    internal static unsafe AFX_MSGMAP* RipPage_GetThisMessageMap() { return Mfc.MessageMap("CRipPage"); }

    internal static unsafe AFX_MSGMAP* RippingThread_GetThisMessageMap() { return Mfc.MessageMap("CRippingThread"); }

    internal static unsafe AFX_MSGMAP* RippingThread2_GetThisMessageMap() { return Mfc.MessageMap("CRippingThread2"); }

    /** CWinApp::ProcessWndProcException: -1 fails a WM_CREATE, else 0. */
    internal static unsafe int CWinApp_ProcessWndProcException(CException* e, tagMSG* pMsg) { return pMsg->message == 1u ? -1 : 0; }

    /** CWinApp::~CWinApp */
    internal static unsafe void CWinApp_Destroy(CWinApp* app) { }

    /** CSingleLock::Unlock */
    internal static unsafe void CSingleLock_Unlock(CSingleLock* lk) { lk->m_bAcquired = 0; }

    /** CWinThread::ExitInstance */
    internal static unsafe int CWinThread_ExitInstance(CWinThread* thread) { return 0; }

    /** CWinThread::~CWinThread */
    internal static unsafe void CWinThread_Destroy(CWinThread* thread) { }
}
