/*
 * Copies native track-event structures and posts the copies to a ripping thread's message queue,
 * alongside small helpers for native maps, archive serialization and ripping-thread members. It
 * also holds the module startup and shutdown support for mixed native and managed code. A GC
 * handle carries the load-failure message that is reported if initialization throws. An
 * interlocked domain reference count decides when app-domain teardown finishes. A
 * reference-counted lock guards the exit-callback lists, whose begin and end pointers are stored
 * encoded and grow on demand. Crash reporting runs only when a configured mode string matches.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Timers;

internal partial class Module1
{
    /// <summary>
    /// Copies field by field through CString_Assign rather than as raw bytes, so target must
    /// already be constructed. It copies five strings at offsets 0–16, two tag strings at 20 and
    /// 24, then the position block at 32 through CopyTrackPosition. Returning target lets callers
    /// chain the copy.
    /// </summary>
    internal static unsafe BroadcastTrackEvent_Base* CopyTrackEventBase(BroadcastTrackEvent_Base* target, BroadcastTrackEvent_Base* source)
    {
        CString_Assign((ATL.CString*)target, (ATL.CString*)source);
        CString_Assign((ATL.CString*)((nint)target + 4), (ATL.CString*)((nint)source + 4));
        CString_Assign((ATL.CString*)((nint)target + 8), (ATL.CString*)((nint)source + 8));
        CString_Assign((ATL.CString*)((nint)target + 12), (ATL.CString*)((nint)source + 12));
        CString_Assign((ATL.CString*)((nint)target + 16), (ATL.CString*)((nint)source + 16));
        BroadcastTrackTags* targetTags;
        BroadcastTrackTags* sourceTags = (BroadcastTrackTags*)((nint)source + 20);
        targetTags = (BroadcastTrackTags*)((nint)target + 20);
        CString_Assign((ATL.CString*)targetTags, (ATL.CString*)sourceTags);
        CString_Assign((ATL.CString*)((nint)targetTags + 4), (ATL.CString*)((nint)sourceTags + 4));
        CopyTrackPosition((BroadcastTrackPosition*)((nint)target + 32), (BroadcastTrackPosition*)((nint)source + 32));
        return target;
    }
    internal static unsafe BroadcastTrackPosition* CopyTrackPosition(BroadcastTrackPosition* target, BroadcastTrackPosition* source)
    {
        // The string is assigned first; every remaining field is a plain value copied as is.
        CString_Assign((ATL.CString*)target, (ATL.CString*)source);
        target->Bytes = source->Bytes;
        target->ApproximateBytes = source->ApproximateBytes;
        target->Milliseconds = source->Milliseconds;
        target->Samples = source->Samples;
        target->Frame = source->Frame;
        target->dwFlags = source->dwFlags;
        return target;
    }
    internal static unsafe void RippingThread_OnTrackBeginFingerprint(CRippingThread* thread, BroadcastTrackBegin_Fingerprint_Event* beginEvent)
    {
        CRipperBase* ripper;
        // The ripper object sits 72 bytes into the thread object, and this call only forwards the
        // event to it.
        ripper = (CRipperBase*)((nint)thread + 72);
        Ripper_OnTrackBeginFingerprint(ripper, beginEvent);
    }
    internal static unsafe int RippingThread_PostTrackEndFingerprint(CRippingThread* thread, BroadcastTrackEnd_Fingerprint_Event* endEvent)
    {
        BroadcastTrackEnd_Fingerprint_Event* memory;
        BroadcastTrackEnd_Fingerprint_Event* copy;
        bool constructed;
        UInt32 message;
        // The caller's event is copied to the heap because posting is asynchronous, so the data
        // must outlive this call. The copy is not freed here; its pointer travels with the
        // message.
        memory = (BroadcastTrackEnd_Fingerprint_Event*)@new((uint)sizeof(BroadcastTrackEnd_Fingerprint_Event));
        constructed = false;
        // constructed stays false only if TrackEvent_Construct throws. In that case the finally
        // block releases the raw block with the same size it was allocated with.
        try
        {
            if (memory != null)
            {
                // Construction has to come before CopyTrackEndFingerprintEvent, because its string
                // assignments need constructed targets.
                TrackEvent_Construct((BroadcastTrackEvent_Base*)memory);
                copy = memory;
            }
            else
            {
                copy = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(memory, (uint)sizeof(BroadcastTrackEnd_Fingerprint_Event));
            }
        }
        CopyTrackEndFingerprintEvent(copy, endEvent);
        message = TrackEndFingerprintMessage;
        // The target thread id is read at offset 48 of the object that begins 72 bytes before
        // thread, the same spot RippingThread2_GetThreadId reads. The copy goes in lParam, and 0
        // is returned whatever PostThreadMessageW reports.
        PostThreadMessageW(*(UInt32*)((nint)thread - 72 + 48), message, 0, copy);
        return 0;
    }
    internal static unsafe BroadcastTrackEnd_Fingerprint_Event* CopyTrackEndFingerprintEvent(BroadcastTrackEnd_Fingerprint_Event* target, BroadcastTrackEnd_Fingerprint_Event* source)
    {
        // After the shared base, five ints are copied by value at offsets 80, 84, 88, 96 and 100.
        // The 4 bytes at 92 keep whatever construction left there.
        CopyTrackEventBase((BroadcastTrackEvent_Base*)target, (BroadcastTrackEvent_Base*)source);
        *(int*)((nint)target + 80) = *(int*)((nint)source + 80);
        *(int*)((nint)target + 84) = *(int*)((nint)source + 84);
        *(int*)((nint)target + 88) = *(int*)((nint)source + 88);
        *(int*)((nint)target + 96) = *(int*)((nint)source + 96);
        *(int*)((nint)target + 100) = *(int*)((nint)source + 100);
        return target;
    }
    internal static unsafe void RippingThread_OnTrackEndFingerprint(CRippingThread* thread, BroadcastTrackEnd_Fingerprint_Event* endEvent)
    {
        CRipperBase* ripper;
        ripper = (CRipperBase*)((nint)thread + 72);
        Ripper_OnTrackEndFingerprint(ripper, endEvent);
    }
    internal static unsafe void RippingThread_OnTrackEnd(CRippingThread* thread, BroadcastTrackEndEvent* ev)
    {
        CRipperBase* ripper;
        // Subtracting 72 and adding 72 cancel out, so here ripper is the thread pointer itself,
        // unlike the +72 used by the fingerprint handlers.
        ripper = (CRipperBase*)((nint)thread - 72 + 72);
        // The ripper handles the event synchronously first, then a heap copy is posted to the
        // thread's queue the same way as in RippingThread_PostTrackEndFingerprint.
        Ripper_OnTrackEnd(ripper, ev);
        BroadcastTrackEndEvent* memory;
        BroadcastTrackEndEvent* copy;
        bool constructed;
        UInt32 message;
        memory = (BroadcastTrackEndEvent*)@new((uint)sizeof(BroadcastTrackEndEvent));
        constructed = false;
        try
        {
            if (memory != null)
            {
                TrackEvent_Construct((BroadcastTrackEvent_Base*)memory);
                copy = memory;
            }
            else
            {
                copy = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(memory, (uint)sizeof(BroadcastTrackEndEvent));
            }
        }
        CopyTrackEventBase((BroadcastTrackEvent_Base*)copy, (BroadcastTrackEvent_Base*)ev);
        // The three level fields are plain values, so they are copied directly after the base
        // strings.
        copy->VolumeChange = ev->VolumeChange;
        copy->PeakLevel = ev->PeakLevel;
        copy->AverageRMSLevel = ev->AverageRMSLevel;
        message = TrackEndMessage;
        PostThreadMessageW(*(UInt32*)((nint)thread - 72 + 48), message, 0, copy);
    }
    internal static unsafe void FreeAssoc(hg* map, hg.CAssoc* assoc)
    {
        CString_Destroy((ATL.CString*)assoc);
        assoc->pNext = map->m_pFreeList;
        map->m_pFreeList = assoc;
        map->m_nCount--;
        if (map->m_nCount == 0)
        {
            RemoveAll(map);
        }
    }
    internal static unsafe void FreeAssoc(hh* map, hh.CAssoc* assoc)
    {
        CString_Destroy((ATL.CString*)assoc);
        assoc->pNext = map->m_pFreeList;
        map->m_pFreeList = assoc;
        map->m_nCount--;
        if (map->m_nCount == 0)
        {
            RemoveAll(map);
        }
    }
    internal static unsafe void SerializeElements(CArchive* ar, Local_BroadcastTrackEndEvent** pElements, int nCount)
    {
        // A null array is accepted only when nCount is 0; then both loops run zero times.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        // Bit 0 of the archive's mode word at offset 24 picks the direction: clear writes the raw
        // 4-byte elements, set reads them back.
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            UInt32 remaining;
            remaining = (UInt32)nCount;
            var buffer = pElements;
            while (remaining > 0)
            {
                // Chunks are capped at 536870911 elements so that chunk * 4 = 2147483644 bytes
                // still fits the byte count. For example, nCount 3 gives a single 12-byte chunk.
                var chunk = remaining < 536870911 ? remaining : 536870911;
                CArchive_Write(ar, buffer, chunk * 4);
                remaining = remaining - chunk;
                buffer = buffer + chunk;
            }
        }
        else
        {
            UInt32 remaining;
            remaining = (UInt32)nCount;
            var buffer = pElements;
            while (remaining > 0)
            {
                var chunk = remaining < 536870911 ? remaining : 536870911;
                var bytes = chunk * 4;
                var bytesRead = CArchive_Read(ar, buffer, bytes);
                // A short read means the archive ended early, and an archive exception is thrown
                // instead of returning a partly filled array.
                if (bytesRead != bytes)
                {
                    AfxThrowArchiveException(3, null);
                }
                remaining = remaining - chunk;
                buffer = buffer + chunk;
            }
        }
    }
    internal static unsafe void SerializeElements(CArchive* ar, Local_BroadcastTrackBeginEvent** pElements, int nCount)
    {
        // Same chunked raw transfer as the overload above, for the begin-event pointer array.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            UInt32 remaining;
            remaining = (UInt32)nCount;
            var buffer = pElements;
            while (remaining > 0)
            {
                var chunk = remaining < 536870911 ? remaining : 536870911;
                CArchive_Write(ar, buffer, chunk * 4);
                remaining = remaining - chunk;
                buffer = buffer + chunk;
            }
        }
        else
        {
            UInt32 remaining;
            remaining = (UInt32)nCount;
            var buffer = pElements;
            while (remaining > 0)
            {
                var chunk = remaining < 536870911 ? remaining : 536870911;
                var bytes = chunk * 4;
                var bytesRead = CArchive_Read(ar, buffer, bytes);
                if (bytesRead != bytes)
                {
                    AfxThrowArchiveException(3, null);
                }
                remaining = remaining - chunk;
                buffer = buffer + chunk;
            }
        }
    }
    internal static unsafe void ASFNotifier_Empty(IASFNotifier* notifier)
    {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThread2_AlwaysTrue(CRippingThread2* thread)
    {
        return true;
    }
    internal static unsafe void RippingThread2_Empty(CRippingThread2* thread)
    {
    }
    /// <summary>
    /// Reports the CWinThread runtime class, so runtime type checks on this thread see its base
    /// class.
    /// </summary>
    internal static unsafe CRuntimeClass* GetRuntimeClass()
    {
        return CWinThread_GetThisClass();
    }
    internal static unsafe int RippingThread2_AlwaysOne(CRippingThread2* thread)
    {
        return 1;
    }
    internal static unsafe int RippingThread2_ExitInstance(CRippingThread2* thread)
    {
        // Exit handling is left entirely to the CWinThread base.
        return CWinThread_ExitInstance((CWinThread*)thread);
    }
    internal static unsafe AFX_MSGMAP* RippingThread2_GetMessageMap(CRippingThread2* thread)
    {
        return RippingThread2_GetThisMessageMap();
    }
    internal static unsafe void RippingThread2_BaseCleanup(CRippingThread2* thread)
    {
        CWinThread_Destroy((CWinThread*)thread);
    }
    internal static unsafe void RippingThread2_PostRipModeChange(CRippingThread2* thread, UInt32 newRipMode)
    {
        UInt32 message;
        message = RipModeChangeMessage2;
        // The new mode goes in wParam and lParam is 0, so unlike the track-event posts nothing is
        // allocated.
        PostThreadMessageW(*(UInt32*)((nint)thread - 72 + 48), message, newRipMode, 0);
    }
    internal static unsafe tWAVEFORMATEX* RippingThread2_GetWaveFormat(CRippingThread2* thread)
    {
        // Reads an int at offset 652 of the enclosing object and passes it to GetWaveFormat.
        return GetWaveFormat(*(Int32*)((nint)thread - 72 + 652));
    }
    internal static unsafe UInt32 RippingThread2_GetThreadId(CRippingThread2* thread)
    {
        // Reads the same offset-48 thread id that the Post methods use as their message target.
        return (UInt32)(*(int*)(((nint)thread - 72 + 48)));
    }
    internal static unsafe int RippingThread2_PostTrackEndFingerprint(CRippingThread2* thread, BroadcastTrackEnd_Fingerprint_Event* endEvent)
    {
        BroadcastTrackEnd_Fingerprint_Event* memory;
        BroadcastTrackEnd_Fingerprint_Event* copy;
        bool constructed;
        UInt32 message;
        memory = (BroadcastTrackEnd_Fingerprint_Event*)@new((uint)sizeof(BroadcastTrackEnd_Fingerprint_Event));
        constructed = false;
        try
        {
            if (memory != null)
            {
                TrackEvent_Construct((BroadcastTrackEvent_Base*)memory);
                copy = memory;
            }
            else
            {
                copy = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(memory, (uint)sizeof(BroadcastTrackEnd_Fingerprint_Event));
            }
        }
        CopyTrackEndFingerprintEvent(copy, endEvent);
        // Same allocate, construct, copy and post sequence as
        // RippingThread_PostTrackEndFingerprint, but sent with TrackEndFingerprintMessage2.
        message = TrackEndFingerprintMessage2;
        PostThreadMessageW(*(UInt32*)((nint)thread - 72 + 48), message, 0, copy);
        return 0;
    }
    internal static unsafe void RegisterExitCallback()
    {
        // ModuleExitCallback joins the module's exit list through _atexit_m, so it runs when that
        // list is executed at shutdown.
        _atexit_m((delegate*<void>)(&ModuleExitCallback));
    }
    internal static unsafe int GetConfigInt(ATL.CString* key)
    {
        int retValue;
        // Copies the CString's characters into a managed string, then reads the integer for that
        // key from the shared configuration singleton.
        var value = new string(CSimpleString_GetString((ATL.CSimpleString*)(nint)key));
        retValue = BelsaTra.BaseServicesNet.Config.Instance.GetInt(value);
        return retValue;
    }
    internal static unsafe PostDllMain* PostDllMain_Construct(PostDllMain* instance)
    {
        // The flag is zeroed first and then set from AfxIsModuleDll. It alone decides whether the
        // attach call below and the detach call in PostDllMain_Destruct happen.
        instance->needsInitialization = 0;
        instance->needsInitialization = AfxIsModuleDll();
        var hModule = AfxGetInstanceHandleHelper();
        instance->hModule = hModule;
        if (instance->needsInitialization != 0)
        {
            // Reason 1 runs the attach path, and only when running as a DLL.
            InternalDllMain(hModule, 1, null);
        }
        return instance;
    }
    internal static unsafe void PostDllMain_Destruct(PostDllMain* instance)
    {
        if (instance->needsInitialization != 0)
        {
            // Detach (reason 0) runs only if construction ran the attach, so the two calls stay
            // paired.
            InternalDllMain(instance->hModule, 0, null);
        }
    }
    internal static unsafe PostRawDllMain* PostRawDllMain_Construct(PostRawDllMain* instance)
    {
        // Runs only the attach call; nothing in this struct makes the matching detach call.
        RawDllMain(0, 1, null);
        return instance;
    }
    internal static unsafe void InitializeRawDllMain()
    {
        RawDllMain(0, 1, null);
        // The detach call is registered in the exit list, so it pairs with the attach above at
        // shutdown.
        _atexit_m((delegate*<void>)(&UninitializeRawDllMain));
    }
    internal static unsafe void UninitializeRawDllMain()
    {
        RawDllMain(0, 0, null);
    }
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
    {
        // Keeps both the exception that caused the load failure and the one raised while cleaning
        // up after it.
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }
    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }
    internal static void RegisterModuleUninitializer(System.EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.Guid ToGuid(_GUID* guid)
    {
        // Reads the native GUID layout: a 4-byte value, two 2-byte values, then eight single bytes
        // at offsets 8–15, in the order System.Guid's constructor expects.
        return new System.Guid(*(uint*)guid, *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // Returns false when the recorded native DllMain reason is 0 or 1 and true for any larger
        // value.
        int safe = __scrt_native_dllmain_reason > 1u ? 1 : 0;
        return safe != 0;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe int KeepAliveCallback(void* cookie)
    {
        System.GC.KeepAlive((System.Int32)2147483647);
        return 0;
    }
    [System.Security.SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsNativeInitialization()
    {
        // True if a managed app has not yet been initialized, or if a user DLL is uninitialized
        // while native startup state is also uninitialized.
        return (__scrt_is_managed_app() && !s_managedAppInitialized) || (__scrt_is_user_dll() && !s_userDllInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInitializationFlag()
    {
        return s_initialized;
    }
    /// <summary>
    /// These resets put the flags back to their starting values. ResetUninitializeCalled also
    /// re-arms the once-only guard in OnDomainUnload.
    /// </summary>
    internal static void ResetExitRegistration()
    {
        s_exitRegistered = 0;
    }
    internal static void ResetUninitializeCalled()
    {
        s_uninitializeCalled = 0;
    }
    internal static void ResetModuleFlag()
    {
        s_moduleFlag = false;
    }
    internal static void ResetInitializationProgress1()
    {
        s_initializationProgress1 = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetInitializationProgress2()
    {
        s_initializationProgress2 = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetInitializationProgress3()
    {
        s_initializationProgress3 = CrtImplementationDetails.Progress.NotStarted;
    }
    internal static void ResetInitializationProgress4()
    {
        s_initializationProgress4 = CrtImplementationDetails.Progress.NotStarted;
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* support)
    {
        // The message is stored before validation so that a load failure raised after this point
        // reports it through GetHandleString.
        SetHandleString((StringRoot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        DoDllLanguageSupportValidation();
    }
    [System.Security.SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }
    [System.Security.SecurityCritical]
    internal static unsafe int NativeExitCallback(void* cookie)
    {
        _exit_callback();
        // The managed-app flag is cleared after the exit callbacks run, so
        // NeedsNativeInitialization reports that part as needed again.
        s_managedAppInitialized = false;
        if (s_cexitNeeded)
        {
            // _cexit runs only when flagged. Resetting the startup state to uninitialized and
            // clearing the flag keeps it from running twice.
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            s_cexitNeeded = false;
        }
        s_userDllInitialized = false;
        return 0;
    }
    [System.Security.SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void OnDomainUnload(object A_0, System.EventArgs A_1)
    {
        // Teardown needs exit registration to have happened. The exchange lets only the first
        // caller through until ResetUninitializeCalled clears the flag.
        if (s_exitRegistered != 0 && Interlocked.Exchange(ref s_uninitializeCalled, 1) == 0)
        {
            // The decrement happens before the exit callbacks, so only the caller that drops the
            // count to zero finishes uninitialization.
            bool lastReference = Interlocked.Decrement(ref s_domainReferences) == 0;
            RunAppExitCallback();
            if (lastReference)
            {
                UninitializeAppDomainFinished();
            }
        }
    }
    [DebuggerStepThrough]
    [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* support, System.Exception innerException)
    {
        try
        {
            // Runs the same teardown as OnDomainUnload, but without the once-only guard;
            // LanguageSupport_Initialize calls it only after its own increment.
            bool lastReference = Interlocked.Decrement(ref s_domainReferences) == 0;
            RunAppExitCallback();
            if (lastReference)
            {
                UninitializeAppDomainFinished();
            }
        }
        catch (System.Exception primary)
        {
            // A failure during cleanup is wrapped with the original load exception, so neither one
            // is lost.
            ThrowNestedModuleLoadException(innerException, primary);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }
    [System.Security.SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* LanguageSupport_Construct(CrtImplementationDetails.LanguageSupport* support)
    {
        // Allocates the GC handle that the set and get string methods use; it must exist before
        // either is called.
        AllocHandle((StringRoot*)support);
        return support;
    }
    [System.Security.SecurityCritical]
    internal static unsafe void LanguageSupport_Destruct(CrtImplementationDetails.LanguageSupport* support)
    {
        FreeHandle((StringRoot*)support);
    }
    [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void LanguageSupport_Initialize(CrtImplementationDetails.LanguageSupport* support)
    {
        bool countIncremented = false;
        // Constrained regions are prepared so the finally block below is not interrupted partway
        // through.
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleString((StringRoot*)support, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try puts the work in the finally block, so the increment and the flag are
            // set together. The catch blocks can then trust countIncremented when deciding whether
            // to undo.
            try { }
            finally
            {
                Interlocked.Increment(ref s_domainReferences);
                countIncremented = true;
            }
            LanguageSupport_InitializeNative(support);
        }
        catch (System.Exception primary)
        {
            // Undoes the domain reference only if it was taken, so the count stays balanced on
            // failure.
            if (countIncremented)
            {
                Cleanup(support, primary);
            }
            // Reports whichever message the handle holds at this point as the reason the load
            // failed.
            ThrowModuleLoadException(GetHandleString((StringRoot*)support), primary);
        }
        catch
        {
            if (countIncremented)
            {
                Cleanup(support, null);
            }
            ThrowModuleLoadException(GetHandleString((StringRoot*)support), null);
        }
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetHandleString(StringRoot* wrapper)
    {
        nint pTarget = new System.IntPtr((void*)wrapper->pTarget);
        // pTarget stores a GCHandle as a raw pointer; it is converted back here and its target is
        // read as a string.
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)pTarget;
        return (string)gCHandle.Target;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe StringRoot* SetHandleString(StringRoot* wrapper, string text)
    {
        nint pTarget;
        System.Runtime.InteropServices.GCHandle gCHandle;
        pTarget = new System.IntPtr((void*)wrapper->pTarget);
        gCHandle = (System.Runtime.InteropServices.GCHandle)pTarget;
        // Replaces only the handle's target; the handle itself stays allocated.
        gCHandle.Target = text;
        return wrapper;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(StringRoot* wrapper)
    {
        nint pTarget;
        System.Runtime.InteropServices.GCHandle gCHandle;
        pTarget = new System.IntPtr((void*)wrapper->pTarget);
        gCHandle = (System.Runtime.InteropServices.GCHandle)pTarget;
        // After Free, pTarget is set to null so the wrapper no longer points at a released handle.
        gCHandle.Free();
        wrapper->pTarget = null;
    }
    [DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe StringRoot* AllocHandle(StringRoot* wrapper)
    {
        // The handle starts with a null target and receives text later from SetHandleString.
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        var value = handle.ToPointer();
        wrapper->pTarget = value;
        return wrapper;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe System.ValueType GetLockHandle()
    {
        System.IntPtr handlePointer;
        // Returns the handle boxed when one is recorded; otherwise null.
        if (s_lockHandle != null)
        {
            handlePointer = new System.IntPtr(s_lockHandle);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(handlePointer);
        }
        return null;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void SetLockObject(object value)
    {
        // The recorded handle is dropped before the new object is stored, so GetLockHandle returns
        // null afterwards.
        s_lockHandle = null;
        __set_lock_object(value);
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockCreated()
    {
        // The lock counts as created whenever __get_lock_object returns a non-null object.
        var created = __get_lock_object() is null ? 0 : 1;
        return (created & 0xFF) != 0;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void AddLockReference()
    {
        // The lock object is created lazily on the first reference, and the count is reset to 0
        // before the increment. For example, two calls leave the count at 2.
        if ((IsLockCreated() ? 1 : 0) == 0)
        {
            object lockObject = new object();
            SetLockObject(lockObject);
            s_lockReferences = 0;
        }
        s_lockReferences = s_lockReferences + 1;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void RemoveLockReference()
    {
        s_lockReferences = s_lockReferences - 1;
        // The lock is released when the count returns to zero; after two adds, only the second
        // remove calls __dealloc_lock.
        if (s_lockReferences == 0)
        {
            __dealloc_lock();
        }
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void EnterLock()
    {
        // Monitor.Enter and Monitor.Exit throw on a null object, so these two need an existing
        // lock; the Try variants check first.
        Monitor.Enter(__get_lock_object());
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(__get_lock_object());
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        var result = 0;
        // Returns false and takes no lock when none exists, so callers can skip locked work.
        if (IsLockCreated())
        {
            EnterLock();
            result = 1;
        }
        return result != 0;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        var result = 0;
        if ((IsLockCreated() ? 1 : 0) != 0)
        {
            ExitLock();
            result = 1;
        }
        return (result & 0xFF) != 0;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        // Adds a reference, which creates the lock if needed, then confirms the lock exists.
        AddLockReference();
        return IsLockCreated();
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void UninitializeLock()
    {
        RemoveLockReference();
    }
    [System.Security.SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, UInt32* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        var expected = true;
        delegate*<void> registered = null;
        // A null function is rejected with -1 before the lock is taken.
        if (func == null)
        {
            return -1;
        }
        // If no lock exists, nothing is registered and the method falls through to return -1.
        if (TryEnterLock() == expected)
        {
            try
            {
                try
                {
                    // The list pointers are stored encoded, so they are decoded here and encoded
                    // again after any change.
                    var begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                    var end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                    var usedBytes = (int)((nint)end - (nint)begin);
                    // usedBytes >> 2 counts the 4-byte slots in use, and growth starts once that
                    // reaches the capacity. For example, capacity 32 with 32 used gives 31 < 32,
                    // so the list grows.
                    if (*__pexit_list_size - 1 < (UInt32)usedBytes >> 2)
                    {
                        try
                        {
                            UInt32 currentBytes = *__pexit_list_size * 4;
                            // Grows by the current size, capped at 2048 bytes (512 slots). For
                            // example, 32 slots (128 bytes) become 256 bytes and 64 slots, while
                            // 1024 slots grow only to 1536.
                            UInt32 growBytes = currentBytes < 2048 ? currentBytes : 2048;
                            IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(currentBytes + growBytes)));
                            end = (delegate*<void>*)((nint)grown.ToPointer() + usedBytes);
                            begin = (delegate*<void>*)grown.ToPointer();
                            UInt32 currentSize = *__pexit_list_size;
                            *__pexit_list_size = currentSize + (512 < currentSize ? 512 : currentSize);
                        }
                        catch (OutOfMemoryException)
                        {
                            // If the larger growth fails for lack of memory, a 16-byte (4-slot)
                            // increase is tried instead, keeping end at the same offset.
                            IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(*__pexit_list_size * 4 + 16)));
                            end = (delegate*<void>*)((nint)grown.ToPointer() - (nint)begin + (nint)end);
                            begin = (delegate*<void>*)grown.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 4;
                        }
                    }
                    *end = func;
                    // After storing func, end moves forward one 4-byte slot.
                    end = (delegate*<void>*)((nint)end + 4);
                    // Setting registered marks success. The updated pointers are then encoded
                    // back, and a memory failure leaves registered null, so the method returns -1.
                    registered = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer(end);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                // The lock is always released, even if reallocation throws.
                TryExitLock();
            }
        }
        return registered == null ? -1 : 0;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        var expected = true;
        var retValue = 0;
        if (InitializeLock() == expected)
        {
            // 128 bytes give the 32 four-byte slots recorded as the list size. Begin equal to end
            // means the list is empty.
            IntPtr memory = Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(memory.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32;
            retValue = 1;
        }
        return retValue;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        var expected = true;
        if (InitializeLock() == expected)
        {
            var memory = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }
        // Unlike _initatexit_m, this returns 1 even when lock setup fails and no list is
        // allocated.
        return 1;
    }
    [DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }
    [DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The value is treated as a method token of this module and resolved to its native entry
        // point.
        System.IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsCrashReportEnabled()
    {
        // Enabled when the configured mode string compares equal (result 0) to the report
        // constant.
        var comparison = String_Compare(new string(CrashReportMode), new string(CrashReportModeReport), 0);
        return (comparison == 0 ? 1 : 0) != 0;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsExceptionFilterEnabled()
    {
        // Same comparison as IsCrashReportEnabled, but against the filter constant.
        var comparison = String_Compare(new string(CrashReportMode), new string(CrashReportModeFilter), 0);
        return (comparison == 0 ? 1 : 0) != 0;
    }
    internal static unsafe int CrashExceptionFilter(UInt32 exceptionCode, _EXCEPTION_POINTERS* pep)
    {
        int result;
        // Returns 0 unless both checks pass. If they do, the exception goes to crExceptionFilter
        // and the current process is terminated with exit code 1.
        if (!IsExceptionFilterEnabled())
        {
            result = 0;
        }
        else if (IsCrashReportEnabled())
        {
            crExceptionFilter(exceptionCode, pep);
            TerminateProcess(GetCurrentProcess(), 1);
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
}

namespace ATL
{
    /// <summary>
    /// Holds a single 4-byte native pointer, and its marshal hooks run the native copy and destroy
    /// routines instead of copying bytes directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [System.Runtime.CompilerServices.NativeCppClass]
    public struct CString
    {
        /// <summary>
        /// Copy-constructs destination from source through the native CString routine.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void MarshalCopy(CString* destination, CString* source)
        {
            Module1.CString_Construct(destination, source);
        }
        /// <summary>
        /// Runs the native CString destructor on the value.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void MarshalDestroy(CString* value)
        {
            Module1.CString_Destroy(value);
        }
    }
}
