/*
 * Connects native ripper objects to managed code: static helpers take raw pointers, read fields at
 * fixed byte offsets, copy ATL strings into managed strings and pass the results to an
 * AutoRip.IRadioBussinessLogic or read an AutoRip.RippingContextConfig. Both managed objects sit
 * behind GCHandles whose values are stored as 32-bit ints in small root slots; the thread-context
 * callbacks find the logic slot at self+8 and the config slot at self+4. A slot is used in a fixed
 * order: Create allocates an empty handle, Set gives it a target, Get or Dereference read it, and
 * Free releases it and zeroes the slot. The rest of the file holds ripper field accessors, a
 * retrying file delete, raw archive serialization, a wide-string move, and copy and destroy
 * routines for broadcast track events.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

partial class Module1
{

    /// <summary>
    /// The flag word at offset 172 is masked, not tested, so each of these three returns the bit's
    /// own value or 0. For a word of 6, HasFlag4 returns 4, HasFlag2 returns 2 and HasFlag1 returns
    /// 0.
    /// </summary>
    internal static unsafe int WinApp_HasFlag4(CWinApp* self)
    {
        return ((*(int*)((nint)self + 172)) & 4);
    }

    internal static unsafe int WinApp_HasFlag2(CWinApp* self)
    {
        return ((*(int*)((nint)self + 172)) & 2);
    }

    internal static unsafe int WinApp_HasFlag1(CWinApp* self)
    {
        return ((*(int*)((nint)self + 172)) & 1);
    }

    /// <summary>
    /// MarshalAs U1 makes the bool a single byte for native callers; the context itself is never
    /// read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_AlwaysTrue(CRippingThreadContextImpl* self)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_AlwaysFalse(CRippingThreadContextImpl* self)
    {
        return false;
    }

    /// <summary>
    /// Resolves the config through the handle stored at self+4. If no config object has been set,
    /// the handle target is null and this call throws.
    /// </summary>
    internal static unsafe int RippingThreadContext_StopIfTrackIsLongerThan(CRippingThreadContextImpl* self)
    {
        return GetRippingContextConfig((RippingContextConfigRoot*)((nint)self + 4)).StopIfTrackIsLongerThan;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_StopIfTrackIsTooLong(CRippingThreadContextImpl* self)
    {
        return GetRippingContextConfig((RippingContextConfigRoot*)((nint)self + 4)).StopIfTrackIsTooLong;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_StopIfStationIsFarEast(CRippingThreadContextImpl* self)
    {
        return GetRippingContextConfig((RippingContextConfigRoot*)((nint)self + 4)).StopIfStationIsFarEast;
    }

    internal static unsafe void RippingThreadContext_OnRipperStopped(CRippingThreadContextImpl* self, ATL.CString* streamUid, eServerStopCode stopCode)
    {
        // Get returns null while the handle has no target, so this event is dropped instead of
        // failing. AddFailedServer and the Update and Report methods below skip this check and
        // need the logic set first.
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)) != null)
        {
            // new string(char*) copies the native characters up to the terminator, so the managed
            // side keeps no link to the CString. The stop code is passed on as its plain int
            // value.
            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).OnRipperStopped(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), (int)(stopCode));
        }
    }

    internal static unsafe void RippingThreadContext_OnRipperStarted(CRippingThreadContextImpl* self, ATL.CString* streamUid)
    {
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)) != null)
        {
            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).OnRipperStarted(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)));
        }
    }

    internal static unsafe void RippingThreadContext_AddFailedServer(CRippingThreadContextImpl* self, ATL.CString* streamUid)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).AddFailedServer(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)));
    }

    /// <summary>
    /// Field layout read from params: offset 0 is the stream type, 8 the station name, 16 the
    /// bitrate, 24, 28, 32, 36, 40 and 44 the remaining strings. The file path and stream UID come
    /// from their own arguments, and the start and end times are passed through unchanged.
    /// </summary>
    internal static unsafe void RippingThreadContext_OnContinousRippingEnd(CRippingThreadContextImpl* self, AudioCutterCore.ACStreamParams* @params, ATL.CString* streamUID, ATL.CString* filePath, long startTime, long endTime)
    {
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)) != null)
        {
            var info = new AutoRip.ContinuousTrackEndInfo();
            info.tormeraID = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 24)));
            info.bitrate = *(int*)((nint)@params + 16);
            info.category = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 32)));
            info.cover = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 36)));
            info.endTime = endTime;
            info.startTime = startTime;
            info.filePath = new string(CSimpleString_GetString((ATL.CSimpleString*)filePath));
            info.name = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 28)));
            info.source = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 44)));
            info.stationName = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 8)));
            // Casting an int to an enum does not validate it, so a stream type with no named
            // member still reaches the managed side as a numeric enum value.
            info.streamType = (AutoRip.ContinuousTrackEndInfo.StreamType) ((*(int*)@params));
            info.streamuid = new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID));
            info.year = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 40)));

            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).OnContinousRippingEnd(info);
        }
    }

    internal static unsafe void RippingThreadContext_PlayMp3Buffer(CRippingThreadContextImpl* self, MP3_BUFFER* pMp3Buff)
    {
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)) != null)
        {
            // Only the buffer's address is wrapped in an IntPtr; the managed player receives the
            // native memory itself, not a copy of the MP3 data.
            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ManagedRadioBussinessLogic.PlayMp3Buffer(new IntPtr((void*)pMp3Buff));
        }
    }

    internal static unsafe void RippingThreadContext_UpdateRipModeChanged(CRippingThreadContextImpl* self, ATL.CString* streamUID, [MarshalAs(UnmanagedType.U1)] bool isRecording, [MarshalAs(UnmanagedType.U1)] bool isContinous, [MarshalAs(UnmanagedType.U1)] bool isPlaying)
    {
        // There is no null check, so the business logic must already be set when the ripper
        // reports a mode change.
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).UpdateRipModeChanged(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), isRecording, isContinous, isPlaying);
    }

    internal static unsafe void RippingThreadContext_UpdateTrackName(CRippingThreadContextImpl* self, ATL.CString* streamUid, CCutTrack* cutTrack, [MarshalAs(UnmanagedType.U1)] bool startTrack, [MarshalAs(UnmanagedType.U1)] bool isContinous)
    {
        // Artist, title and song ID are read from the CCutTrack at offsets 112, 116 and 80. The
        // two flags come straight from the arguments.
        var trackName = new AutoRip.TrackName();
        trackName.isStarting = startTrack;
        trackName.artist = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)cutTrack + 112)));
        trackName.title = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)cutTrack + 116)));
        trackName.songId = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)cutTrack + 80)));
        trackName.isContinous = isContinous;

        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).UpdateTrackName(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), trackName);
    }

    internal static unsafe void RippingThreadContext_UpdateServerStatus(CRippingThreadContextImpl* self, ATL.CString* streamUID, int status)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).UpdateServerStatus(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), status);
    }

    internal static unsafe void RippingThreadContext_UpdateJustStartedState(CRippingThreadContextImpl* self, ATL.CString* streamUID, [MarshalAs(UnmanagedType.U1)] bool justStarted)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).UpdateJustStartedState(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), justStarted);
    }

    internal static unsafe void RippingThreadContext_UpdateDownloadedBytes(CRippingThreadContextImpl* self, ATL.CString* streamUID, uint downloadedBytes)
    {
        // Widening uint to long keeps large counts positive; 3,000,000,000 bytes arrives as
        // 3,000,000,000 and not as a negative int.
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).UpdateDownloadedBytes(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), (long)downloadedBytes);
    }

    internal static unsafe void RippingThreadContext_ReportRecordState(CRippingThreadContextImpl* self, ATL.CString* streamUid, uint ripMode, [MarshalAs(UnmanagedType.U1)] bool start)
    {
        // Only the high 16 bits of the rip mode choose the type. For 0x00020005 the high part is
        // 2, which gives WishHunting. High values of 4 or 8 both give Manual, and any other value,
        // such as 0 or a combination like 3, stays None.
        AutoRip.eRecordRipType recordType = AutoRip.eRecordRipType.None;
        if (GetHiRipMode(ripMode) == 0x1)
        {
            recordType = AutoRip.eRecordRipType.Automatic;
        }
        else if (GetHiRipMode(ripMode) == 0x2)
        {
            recordType = AutoRip.eRecordRipType.WishHunting;
        }
        else if (GetHiRipMode(ripMode) == 0x4 || GetHiRipMode(ripMode) == 0x8)
        {
            recordType = AutoRip.eRecordRipType.Manual;
        }

        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportRecordState(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), recordType, start);
    }

    internal static unsafe void RippingThreadContext_ReportPlayState(CRippingThreadContextImpl* self, ATL.CString* streamUid, [MarshalAs(UnmanagedType.U1)] bool start)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportPlayState(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), start);
    }

    /// <summary>
    /// Layout read here: the CString sequence at offset 0, four 64-bit values at 8, 16, 24 and 32,
    /// and two ints at 40 and 44. Each call returns a new managed object holding copies of these
    /// values.
    /// </summary>
    internal static unsafe AutoRip.Broadcast_TrackPosition ToManagedTrackPosition(BroadcastTrackPosition* pos)
    {
        var position = new AutoRip.Broadcast_TrackPosition();
        position.characteristicSequence = new string(CSimpleString_GetString((ATL.CSimpleString*)pos));
        position.sequenceOffset = *(long*)((nint)pos + 8);
        position.bytecount = *(long*)((nint)pos + 16);
        position.bytecountLocal = *(long*)((nint)pos + 24);
        position.time = *(long*)((nint)pos + 32);
        position.pollutedPart = *(int*)((nint)pos + 40);
        position.pollutedPartMs = *(int*)((nint)pos + 44);
        return position;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastStreamConnectionSucceeded(CRippingThreadContextImpl* self, ATL.CString* streamUID, ATL.CString* mirrorUrl, ATL.CString* icyHeader, ulong timeStamp, [MarshalAs(UnmanagedType.U1)] bool isWishHunting, int requestNumber)
    {
        // The native side passes isWishHunting before requestNumber, while the managed method
        // takes requestNumber first, so the two are swapped here. The ulong timestamp is cast to
        // long; in an unchecked context, values above long.MaxValue become negative.
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportBroadcastStreamConnectionSucceeded(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)mirrorUrl)), new string(CSimpleString_GetString((ATL.CSimpleString*)icyHeader)), (long)timeStamp, requestNumber, isWishHunting);
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastStreamConnectionEnded(CRippingThreadContextImpl* self, ATL.CString* streamUID, ATL.CString* reason, ATL.CString* mirrorUrl, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportBroadcastStreamConnectionEnded(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)reason)), new string(CSimpleString_GetString((ATL.CSimpleString*)mirrorUrl)), requestNumber);
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastStreamConnectionFailed(CRippingThreadContextImpl* self, ATL.CString* streamUID, ATL.CString* mirrorUrl, ATL.CString* httpStatus, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportBroadcastStreamConnectionFailed(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)mirrorUrl)), new string(CSimpleString_GetString((ATL.CSimpleString*)httpStatus)), requestNumber);
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastTagChanged(CRippingThreadContextImpl* self, ATL.CString* streamUID, ATL.CString* tagstring, BroadcastTrackPosition* pos, int requestNumber)
    {
        // The track position is converted to a managed object first, so the managed side receives
        // no pointer into native memory.
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportBroadcastTagChanged(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)tagstring)), ToManagedTrackPosition(pos), requestNumber);
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastTrackCutBegin(CRippingThreadContextImpl* self, ATL.CString* streamId, ATL.CString* songId, BroadcastTrackPosition* pos, ATL.CString* quality, int silenceQualityThresholdLevel, int requestNumber)
    {
        // Begin and end (below) pass the same arguments in the same order; only the managed method
        // that is called differs.
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportBroadcastTrackCutBegin(new string(CSimpleString_GetString((ATL.CSimpleString*)streamId)), new string(CSimpleString_GetString((ATL.CSimpleString*)songId)), ToManagedTrackPosition(pos), new string(CSimpleString_GetString((ATL.CSimpleString*)quality)), silenceQualityThresholdLevel, requestNumber);
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastTrackCutEnd(CRippingThreadContextImpl* self, ATL.CString* streamId, ATL.CString* songId, BroadcastTrackPosition* pos, ATL.CString* quality, int silenceQualityThresholdLevel, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportBroadcastTrackCutEnd(new string(CSimpleString_GetString((ATL.CSimpleString*)streamId)), new string(CSimpleString_GetString((ATL.CSimpleString*)songId)), ToManagedTrackPosition(pos), new string(CSimpleString_GetString((ATL.CSimpleString*)quality)), silenceQualityThresholdLevel, requestNumber);
    }

    internal static unsafe void RippingThreadContext_ReportCutEndFailed(CRippingThreadContextImpl* self, ATL.CString* streamId, ATL.CString* songId, ATL.CString* medialoadItemId, ATL.CString* medialoadItemWishlistUid)
    {
        // All four native strings are copied before the call, in the order the managed method
        // takes them.
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)self + 8)).ReportCutEndFailed(new string(CSimpleString_GetString((ATL.CSimpleString*)streamId)), new string(CSimpleString_GetString((ATL.CSimpleString*)songId)), new string(CSimpleString_GetString((ATL.CSimpleString*)medialoadItemId)), new string(CSimpleString_GetString((ATL.CSimpleString*)medialoadItemWishlistUid)));
    }

    /// <summary>
    /// The slot holds the handle value as a 32-bit int, which is widened to IntPtr and converted
    /// back to a GCHandle. Converting a zero value throws InvalidOperationException, so this fails
    /// after Free or before Create. A handle without a target yields null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.IRadioBussinessLogic DereferenceBussinessLogic(RadioBussinessLogicRoot* self)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        return (AutoRip.IRadioBussinessLogic)handle.Target;
    }

    /// <summary>
    /// Has the same body as DereferenceBussinessLogic; callers use it as a null test before
    /// dereferencing.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.IRadioBussinessLogic GetBussinessLogic(RadioBussinessLogicRoot* self)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        return (AutoRip.IRadioBussinessLogic)handle.Target;
    }

    /// <summary>
    /// Replaces the target of the handle already stored in the slot without allocating a new one,
    /// so CreateBussinessLogic must have run. Returns self so calls can be chained.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RadioBussinessLogicRoot* SetBussinessLogic(RadioBussinessLogicRoot* self, AutoRip.IRadioBussinessLogic value)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// Releases the handle and zeroes the slot. Any later Get, Dereference, Set or second Free on
    /// this slot converts a zero value and throws.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeBussinessLogic(RadioBussinessLogicRoot* self)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        handle.Free();
        (*(int*)self) = 0;
    }

    /// <summary>
    /// GCHandle.Alloc(null) creates a normal handle with no target, so Get returns null until
    /// SetBussinessLogic assigns the logic object.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RadioBussinessLogicRoot* CreateBussinessLogic(RadioBussinessLogicRoot* self)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        (*(int*)self) = (int)handle.ToPointer();
        return self;
    }

    /// <summary>
    /// Config counterpart of GetBussinessLogic, with the same slot rules: it throws on a zeroed
    /// slot and returns null before a config is set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.RippingContextConfig GetRippingContextConfig(RippingContextConfigRoot* self)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        return (AutoRip.RippingContextConfig)handle.Target;
    }

    /// <summary>
    /// Reuses the existing config handle; CreateRippingContextConfig must come first.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RippingContextConfigRoot* SetRippingContextConfig(RippingContextConfigRoot* self, AutoRip.RippingContextConfig value)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// After this, the config slot is zero and the StopIf accessors above throw.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeRippingContextConfig(RippingContextConfigRoot* self)
    {
        IntPtr p = new IntPtr((*(int*)self));
        GCHandle handle = (GCHandle)p;
        handle.Free();
        (*(int*)self) = 0;
    }

    /// <summary>
    /// Starts the config slot with an empty handle, so the StopIf accessors fail until
    /// SetRippingContextConfig runs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RippingContextConfigRoot* CreateRippingContextConfig(RippingContextConfigRoot* self)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        (*(int*)self) = (int)handle.ToPointer();
        return self;
    }

    /// <summary>
    /// Only the CString at offset 0 needs destroying; the other position fields are plain numbers,
    /// as ToManagedTrackPosition's layout shows.
    /// </summary>
    internal static unsafe void TrackPosition_Destroy(BroadcastTrackPosition* self)
    {
        CString_Destroy((ATL.CString*)self);
    }

    /// <summary>
    /// Shoutcast and fingerprint end events have no cleanup of their own and both call the shared
    /// base-event destructor.
    /// </summary>
    internal static unsafe void TrackEndShoutcastEvent_Destroy(BroadcastTrackEnd_Shoutcast_Event* self)
    {
        TrackEvent_Destroy((BroadcastTrackEvent_Base*)self);
    }

    internal static unsafe void TrackEndFingerprintEvent_Destroy(BroadcastTrackEnd_Fingerprint_Event* self)
    {
        TrackEvent_Destroy((BroadcastTrackEvent_Base*)self);
    }

    /// <summary>
    /// The mirror count is the int at offset 12; HasMirrors uses it to test for an empty list.
    /// </summary>
    internal static unsafe int CutTrackDataInfo_GetMirrorCount(CCutTrackDataInfo* self)
    {
        return *(int*)((nint)self + 12);
    }

    /// <summary>
    /// The iteration cursor is the int at offset 60, and the list head is at offset 4. Each call
    /// copies the current node's string into mirror and moves the cursor to the node's first word,
    /// which is its next link. With mirrors A and B, calls return A, B, then A again: once the
    /// cursor becomes zero, the next call restarts from the head. False is returned only when the
    /// head itself is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CutTrackDataInfo_GetNextMirror(CCutTrackDataInfo* self, ATL.CString* mirror)
    {
        CStringList.CNode* node;
        bool found;
        __POSITION** nextPosition;
        ATL.CString* nodeString;
        if ((*(int*)((nint)self + 60)) == 0)
        {
            __POSITION* firstPosition = (__POSITION*)(*(int*)((nint)self + 4));
            *(int*)((nint)self + 60) = (int)firstPosition;
        }
        if ((*(int*)((nint)self + 60)) != 0)
        {
            nextPosition = (__POSITION**)((nint)self + 60);
            node = (CStringList.CNode*)*(int*)nextPosition;
            if (node == null)
            {
                AfxThrowInvalidArgException();
            }
            (*(int*)nextPosition) = (*(int*)node);
            // The node's string begins 8 bytes into the node, after the link fields.
            nodeString = (ATL.CString*)((nint)node + 8);

            CString_Assign(mirror, nodeString);
            found = true;
        }
        else
        {
            found = false;
        }

        return found;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CutTrackDataInfo_HasMirrors(CCutTrackDataInfo* self)
    {
        return CutTrackDataInfo_GetMirrorCount(self) != 0;
    }

    /// <summary>
    /// True only when the int at offset 32 equals exactly 1; any other value, including other
    /// nonzero values, gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CutTrackDataInfo_IsState1(CCutTrackDataInfo* self)
    {
        return (*(int*)((nint)self + 32)) == 1;
    }

    /// <summary>
    /// Base implementation with no action; the ripper needs no work here.
    /// </summary>
    internal static unsafe void Ripper_Empty(CRipperBase* self)
    {
    }

    /// <summary>
    /// The stream type belongs to the server info, so the result depends on m_pServerInfo being
    /// set.
    /// </summary>
    internal static unsafe uint Ripper_GetStreamType(CRipperBase* self)
    {
        return ServerInfo_GetStreamType(self->m_pServerInfo);
    }

    internal static unsafe int Ripper_GetRipMode(CRipperBase* self)
    {
        return (int)self->m_nRipMode;
    }

    internal static unsafe CServerInfo* Ripper_GetServerInfo(CRipperBase* self)
    {
        return (CServerInfo*)self->m_pServerInfo;
    }

    internal static unsafe int Ripper_GetRequestNumber(CRipperBase* self)
    {
        return self->m_nRequestNumber;
    }

    internal static unsafe CRipperBase.RipperType Ripper_GetType(CRipperBase* self)
    {
        return self->m_type;
    }

    internal static unsafe int Ripper_GetTracks(CRipperBase* self)
    {
        return self->m_nTracks;
    }

    /// <summary>
    /// The context pointer is stored as an int in m_pThreadContext.
    /// </summary>
    internal static unsafe void Ripper_SetThreadContext(CRipperBase* self, IRippingThreadContext* pRipperThreadContext)
    {
        self->m_pThreadContext = (int)pRipperThreadContext;
    }

    internal static unsafe int Ripper_AlwaysOne(CRipperBase* self)
    {
        return 1;
    }

    /// <summary>
    /// Ignores any ripper instance and reports the global ripper list's count.
    /// </summary>
    internal static int Ripper_GetCount()
    {
        return RipperList_GetCount();
    }

    internal static unsafe int Ripper_GetFound(CRipperBase* self)
    {
        return self->m_bFound;
    }

    internal static unsafe void Ripper_SetFound(CRipperBase* self, int bFound)
    {
        self->m_bFound = bFound;
    }

    /// <summary>
    /// A timer is started only when none is recorded, so repeated calls do not create more timers.
    /// With a null window, SetTimer ignores the ID 101 and returns a new ID, which is stored here;
    /// the 5000 ms ticks go to the calling thread's message queue. A failed SetTimer returns 0, so
    /// the next call tries again.
    /// </summary>
    internal static unsafe void Ripper_StartTimer(CRipperBase* self)
    {
        if (0 == self->m_nTimerId)
        {
            self->m_nTimerId = (int)SetTimer(0, 101u, 5000u, 0);
        }
    }

    /// <summary>
    /// Resetting the ID to 0 lets a later Ripper_StartTimer create a new timer.
    /// </summary>
    internal static unsafe void Ripper_StopTimer(CRipperBase* self)
    {
        if (0 != self->m_nTimerId)
        {
            KillTimer(0, (uint)self->m_nTimerId);
            self->m_nTimerId = 0;
        }
    }

    /// <summary>
    /// Tries to delete the file at most three times and stops as soon as the file is gone or
    /// DeleteFileW succeeds. After each failure it sleeps 20 ms. The counter runs 3, 2, 1, 0, so
    /// three failures end the loop with no error reported to the caller.
    /// </summary>
    internal static unsafe void Ripper_DeleteFile(CRipperBase* self, ATL.CString* filePath)
    {
        char* fileName;
        int attempts = 3;
        do
        {
            attempts--;
            if (!FileExists(filePath))
            {
                break;
            }
            fileName = CSimpleString_GetString((ATL.CSimpleString*)filePath);
            if (0 == DeleteFileW(fileName))
            {
                Sleep(0x14u);
            }
            else
            {
                break;
            }
        } while (attempts > 0);
    }

    /// <summary>
    /// The base ripper reports no wave format; callers get null.
    /// </summary>
    internal static unsafe tWAVEFORMATEX* Ripper_GetWaveFormat(CRipperBase* self)
    {
        return null;
    }

    internal static unsafe uint Ripper_AlwaysZero(CRipperBase* self)
    {
        return 0u;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool Ripper_AlwaysFalse(CRipperBase* self)
    {
        return false;
    }

    /// <summary>
    /// Both begin handlers count the track and mark the ripper as inside it; the fingerprint
    /// version also returns 0.
    /// </summary>
    internal static unsafe void Ripper_OnTrackBeginShoutcast(CRipperBase* self, BroadcastTrackBegin_Shoutcast_Event* beginEvent)
    {
        self->m_nTracksBegun++;
        self->m_bInTrack = 1;
    }

    internal static unsafe int Ripper_OnTrackBeginFingerprint(CRipperBase* self, BroadcastTrackBegin_Fingerprint_Event* beginEvent)
    {
        self->m_nTracksBegun++;
        self->m_bInTrack = 1;
        return 0;
    }

    /// <summary>
    /// Counts the ended track and clears the in-track mark, so m_nTracksBegun minus m_nTracksEnded
    /// shows how many begins have no matching end.
    /// </summary>
    internal static unsafe void Ripper_OnTrackEnd(CRipperBase* self, BroadcastTrackEndEvent* endEvent)
    {
        self->m_nTracksEnded++;
        self->m_bInTrack = 0;
    }

    /// <summary>
    /// Destroys the CString at the start of assoc, then links assoc onto the free list: its word at
    /// offset 8 takes the old head from map offset 16, and assoc becomes the new head. The count at
    /// map offset 12 goes down by one; when it reaches 0, RemoveAll is called on the map.
    /// </summary>
    internal static unsafe void FreeAssoc(gz* map, gz.CAssoc* assoc)
    {
        CString_Destroy((ATL.CString*)assoc);
        (*(int*)((nint)assoc + 8)) = (*(int*)((nint)map + 16));
        (*(int*)((nint)map + 16)) = (int)assoc;
        (*(int*)((nint)map + 12)) = (*(int*)((nint)map + 12)) - 1;
        if ((*(int*)((nint)map + 12)) == 0)
        {
            RemoveAll(map);
        }
    }

    /// <summary>
    /// Returns 1 for equal and 0 for different, not an ordering. pElement2 points to a character
    /// pointer, which is dereferenced once before the comparison.
    /// </summary>
    internal static unsafe int CompareElements(ATL.CString* pElement1, char** pElement2)
    {
        if (pElement1 == null || pElement2 == null)
        {
            AfxThrowInvalidArgException();
        }
        char* compare = (char*)(*(int*)pElement2);
        return CString_Compare(pElement1, compare) == 0 ? 1 : 0;
    }

    /// <summary>
    /// Bit 1 of the archive's int at offset 24 chooses the direction: clear writes the elements,
    /// set reads them. Elements are moved as raw 128-byte blocks. nCount 0 with a null pointer is
    /// allowed because the loop never runs.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, CCutTrack* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if (((*(int*)((nint)ar + 24)) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CCutTrack* buffer = pElements;
            while (remaining > 0u)
            {
                // Caps each chunk at 16,777,215 elements so chunk times 128 stays at 2,147,483,520
                // bytes and fits both uint and int. For 20,000,000 elements, the chunks are
                // 16,777,215 and then 3,222,785.
                uint chunk = remaining < 16777215u ? remaining : 16777215u;
                CArchive_Write(ar, buffer, chunk * 128u);
                remaining = remaining - chunk;
                buffer = (CCutTrack*)((nint)buffer + (int)((chunk * 128u)));
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CCutTrack* buffer = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining < 16777215u ? remaining : 16777215u;
                uint byteCount = chunk * 128u;
                // A short read means the archive ended early, and it is reported as archive
                // exception code 3.
                if (CArchive_Read(ar, buffer, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, null);
                }
                remaining = remaining - chunk;
                buffer = (CCutTrack*)((nint)buffer + (int)((chunk * 128u)));
            }
        }

    }

    /// <summary>
    /// Same scheme for an array of pointers at 4 bytes each: the pointer values themselves are
    /// written or read, not the events they point to.
    /// </summary>
    internal static unsafe void SerializeElements(CArchive* ar, BroadcastTrackBegin_Fingerprint_Event** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if (((*(int*)((nint)ar + 24)) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            BroadcastTrackBegin_Fingerprint_Event** buffer = pElements;
            while (remaining > 0u)
            {
                // 536,870,911 times 4 is 2,147,483,644 bytes, the largest chunk that still fits in
                // an int byte count.
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                CArchive_Write(ar, buffer, chunk * 4u);
                remaining = remaining - chunk;
                buffer = (BroadcastTrackBegin_Fingerprint_Event**)((nint)buffer + (int)((chunk * 4u)));
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            BroadcastTrackBegin_Fingerprint_Event** buffer = pElements;
            while (remaining > 0u)
            {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint byteCount = chunk * 4u;
                if (CArchive_Read(ar, buffer, byteCount) != byteCount)
                {
                    AfxThrowArchiveException(3, null);
                }
                remaining = remaining - chunk;
                buffer = (BroadcastTrackBegin_Fingerprint_Event**)((nint)buffer + (int)((chunk * 4u)));
            }
        }

    }

    /// <summary>
    /// Compares UTF-16 code units numerically over exactly _Count characters and does not stop at a
    /// null. It returns -1 or 1 at the first difference, and 0 when all characters match or _Count
    /// is 0.
    /// </summary>
    internal static unsafe int CompareChars(char* _First1, char* _First2, uint _Count)
    {
        char* left = _First1;
        char* right = _First2;
        for (uint remaining = _Count; remaining > 0u; remaining--)
        {
            if (*left != *right)
            {
                if (*left < *right)
                {
                    return -1;
                }
                return 1;
            }
            left++;
            right++;
        }
        return 0;
    }

    /// <summary>
    /// The capacity at offset 20 decides the storage form. Below 8, the characters sit inside the
    /// object, so (size+1)*2 bytes, including the terminator, are copied; a size of 3 copies 8
    /// bytes. Otherwise, the heap pointer in the first word moves to self and is cleared in _Right.
    /// </summary>
    internal static unsafe void WString_MoveFrom(std.wstring* self, std.wstring* _Right)
    {
        if ((uint)((*(int*)((nint)_Right + 20))) < 8u)
        {
            uint byteCount = (uint)(((*(int*)((nint)_Right + 16)) + 1) * 2);
            if (byteCount != 0u)
            {
                memmove(self, _Right, byteCount);
            }
        }
        else
        {
            if (self != null)
            {
                (*(int*)self) = (*(int*)_Right);
            }

            (*(int*)_Right) = 0;
        }
        (*(int*)((nint)self + 16)) = (*(int*)((nint)_Right + 16));
        (*(int*)((nint)self + 20)) = (*(int*)((nint)_Right + 20));
        // Runs last, after _Right's size and capacity have been copied to self.
        WString_Tidy(_Right, false, 0u);
    }

    /// <summary>
    /// Destroying the lock object unlocks it, so leaving the scope releases the lock.
    /// </summary>
    internal static unsafe void SingleLock_Destroy(CSingleLock* self)
    {
        CSingleLock_Unlock(self);
    }

    /// <summary>
    /// Initializes the critical section at offset 8 with a spin count of 0 and returns 0 on
    /// success. On failure, the Win32 error becomes an HRESULT: values that are zero or negative as
    /// an int pass through, and others keep their low 16 bits with facility 7 and the failure bit
    /// set, so error 8 becomes 0x80070008.
    /// </summary>
    internal static unsafe int CriticalSection_Init(CCriticalSection* self)
    {
        int result;
        if (InitializeCriticalSectionAndSpinCount((_RTL_CRITICAL_SECTION*)((nint)self + 8), 0u) == 0)
        {
            uint error = GetLastError();
            uint hr;
            if ((int)error <= 0)
            {
                hr = error;
            }
            else
            {
                hr = (error & 65535u) | 458752u | 2147483648u;
            }
            result = (int)hr;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// The owned end event is the pointer in the first word. It is destroyed and freed only if it
    /// is non-null, and then the 64-bit value at offset 8 is zeroed.
    /// </summary>
    internal static unsafe void LocalTrackEndEvent_Destroy(Local_BroadcastTrackEndEvent* self)
    {
        BroadcastTrackEndEvent* endEvent = (BroadcastTrackEndEvent*)(*(int*)self);
        if (endEvent != null)
        {
            TrackEvent_Destroy((BroadcastTrackEvent_Base*)endEvent);
            delete(endEvent, (uint)sizeof(BroadcastTrackEndEvent));
        }
        (*(long*)((nint)self + 8)) = 0L;
    }

    /// <summary>
    /// Returns the CWinThread runtime class.
    /// </summary>
    internal static unsafe CRuntimeClass* RippingThread_GetRuntimeClass()
    {
        return CWinThread_GetThisClass();
    }

    internal static unsafe int RippingThread_ExitInstance(CRippingThread* self)
    {
        return CWinThread_ExitInstance((CWinThread*)self);
    }

    internal static unsafe AFX_MSGMAP* RippingThread_GetMessageMap(CRippingThread* self)
    {
        return RippingThread_GetThisMessageMap();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThread_IsCutTrackState1(CRippingThread* self)
    {
        // The cut-track info is found at self - 72 + 476, which is 404 bytes past self.
        return CutTrackDataInfo_IsState1((CCutTrackDataInfo*)((nint)self - 72 + 476));
    }

    internal static unsafe void RippingThread_BaseCleanup(CRippingThread* self)
    {
        CWinThread_Destroy((CWinThread*)self);
    }

    /// <summary>
    /// Reads six values from the global AutoRip config into the int fields at offsets 652 to 672.
    /// The assignments do not run in field order.
    /// </summary>
    internal static unsafe void RippingThread_ReadConfig(CRippingThread* self)
    {
        CAutoRipConfig* config;
        config = GetAutoRipConfig();
        (*(int*)((nint)self + 664)) = cre(config);
        (*(int*)((nint)self + 652)) = crd(config);
        (*(int*)((nint)self + 656)) = crc(config);
        (*(int*)((nint)self + 660)) = crb(config);
        (*(int*)((nint)self + 668)) = cra(config);
        (*(int*)((nint)self + 672)) = cqz(config);
    }

    /// <summary>
    /// The thread ID comes from self - 72 + 48, the same place Ripper_GetThreadId reads.
    /// PostThreadMessageW only queues the message, with the new rip mode as wParam and 0 as lParam,
    /// and does not wait for the thread to handle it.
    /// </summary>
    internal static unsafe void RippingThread_PostRipModeChange(CRippingThread* self, uint newRipMode)
    {
        uint message = RipModeChangeMessage;
        PostThreadMessageW((uint)(*(int*)((nint)self - 72 + 48)), message, newRipMode, 0);
    }

    internal static unsafe uint RippingThread_GetThreadId(CRippingThread* self)
    {
        return (uint)(*(int*)((nint)self - 72 + 48));
    }

    /// <summary>
    /// The threshold starts at 30. For broadcast streams, it is forced to 15 after the quality
    /// call. Other streams let RTMP3Stream_GetQuality write it through the pointer. The starting
    /// quality of -2 is replaced in both branches before it is mapped to a code.
    /// </summary>
    internal static unsafe void RippingThread_GetStreamQuality(CRippingThread* self, CRippingMP3Stream* mp3Stream, CSHServerInfo.StreamType* stType, uint* ui1, uint* ui2, ushort* qualityCode, int* silenceQualityThresholdLevel)
    {
        int quality = -2;
        (*silenceQualityThresholdLevel) = 30;
        if ((*(int*)stType) == (int)CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP)
        {
            quality = RTMP3Stream_GetBroadcastQuality((CRTMP3Stream*)mp3Stream, ui1, ui2);
            (*silenceQualityThresholdLevel) = 15;
        }
        else
        {
            quality = RTMP3Stream_GetQuality((CRTMP3Stream*)mp3Stream, ui1, ui2, silenceQualityThresholdLevel);
        }

        (*qualityCode) = RippingThread_GetQualityCode(self, quality);
    }

    /// <summary>
    /// Copies the shared begin-event fields first, then the fingerprint-only fields: two ints at 96
    /// and 100 and a CString at 104. The CString is copied by assignment, so target gets its own
    /// string value. Returns target.
    /// </summary>
    internal static unsafe BroadcastTrackBegin_Fingerprint_Event* CopyTrackBeginFingerprintEvent(BroadcastTrackBegin_Fingerprint_Event* target, BroadcastTrackBegin_Fingerprint_Event* source)
    {
        CopyTrackBeginEvent((BroadcastTrackBeginEvent*)target, (BroadcastTrackBeginEvent*)source);
        (*(int*)((nint)target + 96)) = (*(int*)((nint)source + 96));
        (*(int*)((nint)target + 100)) = (*(int*)((nint)source + 100));
        CString_Assign((ATL.CString*)((nint)target + 104), (ATL.CString*)((nint)source + 104));
        return target;
    }

    /// <summary>
    /// Copies the base-event fields, then the CString at 80, the byte at 84 and the int at 88.
    /// Returns target so copies can be chained.
    /// </summary>
    internal static unsafe BroadcastTrackBeginEvent* CopyTrackBeginEvent(BroadcastTrackBeginEvent* target, BroadcastTrackBeginEvent* source)
    {
        CopyTrackEventBase((BroadcastTrackEvent_Base*)target, (BroadcastTrackEvent_Base*)source);
        CString_Assign((ATL.CString*)((nint)target + 80), (ATL.CString*)((nint)source + 80));
        (*(byte*)((nint)target + 84)) = (*(byte*)((nint)source + 84));
        (*(int*)((nint)target + 88)) = (*(int*)((nint)source + 88));
        return target;
    }

    /**
     * The high part of a rip mode made by RipperExpFn.MakeRipMode(hi, flags).
     */
    internal static uint GetHiRipMode(uint ripMode)
    {
        // The low 16 bits are dropped; 0x00040003 gives 4.
        return ripMode >> 16;
    }
}
