using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

partial class Module1
{

    internal static unsafe int WinApp_HasFlag4(CWinApp* e)
    {
        int f = ((*(int*)((nint)e + 172)) & 4);
        return f;
    }

    internal static unsafe int WinApp_HasFlag2(CWinApp* e)
    {
        int f = ((*(int*)((nint)e + 172)) & 2);
        return f;
    }

    internal static unsafe int WinApp_HasFlag1(CWinApp* e)
    {
        int f = ((*(int*)((nint)e + 172)) & 1);
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_AlwaysTrue(CRippingThreadContextImpl* e)
    {
        bool f = true;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_AlwaysFalse(CRippingThreadContextImpl* e)
    {
        bool f = false;
        return f;
    }

    internal static unsafe int RippingThreadContext_StopIfTrackIsLongerThan(CRippingThreadContextImpl* e)
    {
        int f = GetRippingContextConfig((RippingContextConfigRoot*)((nint)e + 4)).StopIfTrackIsLongerThan;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_StopIfTrackIsTooLong(CRippingThreadContextImpl* e)
    {
        bool f = GetRippingContextConfig((RippingContextConfigRoot*)((nint)e + 4)).StopIfTrackIsTooLong;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThreadContext_StopIfStationIsFarEast(CRippingThreadContextImpl* e)
    {
        bool f = GetRippingContextConfig((RippingContextConfigRoot*)((nint)e + 4)).StopIfStationIsFarEast;
        return f;
    }

    internal static unsafe void RippingThreadContext_OnRipperStopped(CRippingThreadContextImpl* e, ATL.CString* streamUid, eServerStopCode stopCode)
    {
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)) != null)
        {
            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).OnRipperStopped(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), (int)(stopCode));
        }
        return;
    }

    internal static unsafe void RippingThreadContext_OnRipperStarted(CRippingThreadContextImpl* e, ATL.CString* streamUid)
    {
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)) != null)
        {
            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).OnRipperStarted(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)));
        }
        return;
    }

    internal static unsafe void RippingThreadContext_AddFailedServer(CRippingThreadContextImpl* e, ATL.CString* streamUid)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).AddFailedServer(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)));
        return;
    }

    internal static unsafe void RippingThreadContext_OnContinousRippingEnd(CRippingThreadContextImpl* e, AudioCutterCore.ACStreamParams* @params, ATL.CString* streamUID, ATL.CString* filePath, long startTime, long endTime)
    {
        AutoRip.ContinuousTrackEndInfo f = null;
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)) != null)
        {
            f = new AutoRip.ContinuousTrackEndInfo();
            f.tormeraID = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 24)));
            f.bitrate = *(int*)((nint)@params + 16);
            f.category = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 32)));
            f.cover = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 36)));
            f.endTime = endTime;
            f.startTime = startTime;
            f.filePath = new string(CSimpleString_GetString((ATL.CSimpleString*)filePath));
            f.name = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 28)));
            f.source = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 44)));
            f.stationName = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 8)));
            f.streamType = (AutoRip.ContinuousTrackEndInfo.StreamType) ((*(int*)@params));
            f.streamuid = new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID));
            f.year = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)@params + 40)));

            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).OnContinousRippingEnd(f);
        }
        return;
    }

    internal static unsafe void RippingThreadContext_PlayMp3Buffer(CRippingThreadContextImpl* e, MP3_BUFFER* pMp3Buff)
    {
        if (GetBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)) != null)
        {
            nint f = new IntPtr((void*)pMp3Buff);
            DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ManagedRadioBussinessLogic.PlayMp3Buffer(f);
        }
        return;
    }

    internal static unsafe void RippingThreadContext_UpdateRipModeChanged(CRippingThreadContextImpl* e, ATL.CString* streamUID, [MarshalAs(UnmanagedType.U1)] bool isRecording, [MarshalAs(UnmanagedType.U1)] bool isContinous, [MarshalAs(UnmanagedType.U1)] bool isPlaying)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).UpdateRipModeChanged(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), isRecording, isContinous, isPlaying);
        return;
    }

    internal static unsafe void RippingThreadContext_UpdateTrackName(CRippingThreadContextImpl* e, ATL.CString* streamUid, CCutTrack* cutTrack, [MarshalAs(UnmanagedType.U1)] bool startTrack, [MarshalAs(UnmanagedType.U1)] bool isContinous)
    {
        AutoRip.TrackName f = null;
        f = new AutoRip.TrackName();
        f.isStarting = startTrack;
        f.artist = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)cutTrack + 112)));
        f.title = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)cutTrack + 116)));
        f.songId = new string(CSimpleString_GetString((ATL.CSimpleString*)((nint)cutTrack + 80)));
        f.isContinous = isContinous;

        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).UpdateTrackName(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), f);
        return;
    }

    internal static unsafe void RippingThreadContext_UpdateServerStatus(CRippingThreadContextImpl* e, ATL.CString* streamUID, int status)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).UpdateServerStatus(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), status);
        return;
    }

    internal static unsafe void RippingThreadContext_UpdateJustStartedState(CRippingThreadContextImpl* e, ATL.CString* streamUID, [MarshalAs(UnmanagedType.U1)] bool justStatrted)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).UpdateJustStartedState(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), justStatrted);
        return;
    }

    internal static unsafe void RippingThreadContext_UpdateDownloadedBytes(CRippingThreadContextImpl* e, ATL.CString* streamUID, uint dwnDytes)
    {
        ulong f = (ulong)dwnDytes;
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).UpdateDownloadedBytes(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), (long)f);
        return;
    }


    internal static unsafe void RippingThreadContext_ReportRecordState(CRippingThreadContextImpl* e, ATL.CString* streamUid, uint ripMode, [MarshalAs(UnmanagedType.U1)] bool start)
    {
        AutoRip.eRecordRipType f = (AutoRip.eRecordRipType)0;
        if (GetHiRipMode(ripMode) == 0x1)
        {
            f = (AutoRip.eRecordRipType)2;
        }
        else if (GetHiRipMode(ripMode) == 0x2)
        {
            f = (AutoRip.eRecordRipType)3;
        }
        else if (GetHiRipMode(ripMode) == 0x4 || GetHiRipMode(ripMode) == 0x8)
        {
            f = (AutoRip.eRecordRipType)1;
        }

        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportRecordState(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), f, start);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportPlayState(CRippingThreadContextImpl* e, ATL.CString* streamUid, [MarshalAs(UnmanagedType.U1)] bool start)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportPlayState(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUid)), start);
        return;
    }

    internal static unsafe AutoRip.Broadcast_TrackPosition ToManagedTrackPosition(BroadcastTrackPosition* pos)
    {
        AutoRip.Broadcast_TrackPosition e = null;
        e = new AutoRip.Broadcast_TrackPosition();
        e.characteristicSequence = new string(CSimpleString_GetString((ATL.CSimpleString*)pos));
        e.sequenceOffset = *(long*)((nint)pos + 8);
        e.bytecount = *(long*)((nint)pos + 16);
        e.bytecountLocal = *(long*)((nint)pos + 24);
        e.time = *(long*)((nint)pos + 32);
        e.pollutedPart = *(int*)((nint)pos + 40);
        e.pollutedPartMs = *(int*)((nint)pos + 44);
        AutoRip.Broadcast_TrackPosition f = e;
        return f;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastStreamConnectionSucceeded(CRippingThreadContextImpl* e, ATL.CString* streamUID, ATL.CString* mirrorUrl, ATL.CString* icyHeader, ulong timeStamp, [MarshalAs(UnmanagedType.U1)] bool isWishHunting, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportBroadcastStreamConnectionSucceeded(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)mirrorUrl)), new string(CSimpleString_GetString((ATL.CSimpleString*)icyHeader)), (long)timeStamp, requestNumber, isWishHunting);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastStreamConnectionEnded(CRippingThreadContextImpl* e, ATL.CString* streamUID, ATL.CString* reason, ATL.CString* mirrorUrl, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportBroadcastStreamConnectionEnded(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)reason)), new string(CSimpleString_GetString((ATL.CSimpleString*)mirrorUrl)), requestNumber);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastStreamConnectionFailed(CRippingThreadContextImpl* e, ATL.CString* streamUID, ATL.CString* mirrorUrl, ATL.CString* httpStatus, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportBroadcastStreamConnectionFailed(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)mirrorUrl)), new string(CSimpleString_GetString((ATL.CSimpleString*)httpStatus)), requestNumber);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastTagChanged(CRippingThreadContextImpl* e, ATL.CString* streamUID, ATL.CString* tagstring, BroadcastTrackPosition* pos, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportBroadcastTagChanged(new string(CSimpleString_GetString((ATL.CSimpleString*)streamUID)), new string(CSimpleString_GetString((ATL.CSimpleString*)tagstring)), ToManagedTrackPosition(pos), requestNumber);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastTrackCutBegin(CRippingThreadContextImpl* e, ATL.CString* streamId, ATL.CString* songId, BroadcastTrackPosition* pos, ATL.CString* quality, int silenceQualityThresholdLevel, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportBroadcastTrackCutBegin(new string(CSimpleString_GetString((ATL.CSimpleString*)streamId)), new string(CSimpleString_GetString((ATL.CSimpleString*)songId)), ToManagedTrackPosition(pos), new string(CSimpleString_GetString((ATL.CSimpleString*)quality)), silenceQualityThresholdLevel, requestNumber);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportBroadcastTrackCutEnd(CRippingThreadContextImpl* e, ATL.CString* streamId, ATL.CString* songId, BroadcastTrackPosition* pos, ATL.CString* quality, int silenceQualityThresholdLevel, int requestNumber)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportBroadcastTrackCutEnd(new string(CSimpleString_GetString((ATL.CSimpleString*)streamId)), new string(CSimpleString_GetString((ATL.CSimpleString*)songId)), ToManagedTrackPosition(pos), new string(CSimpleString_GetString((ATL.CSimpleString*)quality)), silenceQualityThresholdLevel, requestNumber);
        return;
    }

    internal static unsafe void RippingThreadContext_ReportCutEndFailed(CRippingThreadContextImpl* e, ATL.CString* streamId, ATL.CString* songId, ATL.CString* medialoadItemId, ATL.CString* medialoadItemWishlistUid)
    {
        DereferenceBussinessLogic((RadioBussinessLogicRoot*)((nint)e + 8)).ReportCutEndFailed(new string(CSimpleString_GetString((ATL.CSimpleString*)streamId)), new string(CSimpleString_GetString((ATL.CSimpleString*)songId)), new string(CSimpleString_GetString((ATL.CSimpleString*)medialoadItemId)), new string(CSimpleString_GetString((ATL.CSimpleString*)medialoadItemWishlistUid)));
        return;
    }


    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.IRadioBussinessLogic DereferenceBussinessLogic(RadioBussinessLogicRoot* e)
    {
        AutoRip.IRadioBussinessLogic f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle t = (GCHandle)p;
        f = (AutoRip.IRadioBussinessLogic)t.Target;
        return f;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.IRadioBussinessLogic GetBussinessLogic(RadioBussinessLogicRoot* e)
    {
        AutoRip.IRadioBussinessLogic f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle t = (GCHandle)p;
        f = (AutoRip.IRadioBussinessLogic)t.Target;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RadioBussinessLogicRoot* SetBussinessLogic(RadioBussinessLogicRoot* e, AutoRip.IRadioBussinessLogic t)
    {
        RadioBussinessLogicRoot* f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle v = (GCHandle)p;
        v.Target = t;
        f = e;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeBussinessLogic(RadioBussinessLogicRoot* e)
    {
        IntPtr f = new IntPtr((*(int*)e));
        GCHandle p = (GCHandle)f;
        p.Free();
        (*(int*)e) = 0;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RadioBussinessLogicRoot* CreateBussinessLogic(RadioBussinessLogicRoot* e)
    {
        IntPtr f = (IntPtr)GCHandle.Alloc(null);
        (*(int*)e) = (int)f.ToPointer();
        return e;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.RippingContextConfig GetRippingContextConfig(RippingContextConfigRoot* e)
    {
        AutoRip.RippingContextConfig f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle t = (GCHandle)p;
        f = (AutoRip.RippingContextConfig)t.Target;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RippingContextConfigRoot* SetRippingContextConfig(RippingContextConfigRoot* e, AutoRip.RippingContextConfig t)
    {
        RippingContextConfigRoot* f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle v = (GCHandle)p;
        v.Target = t;
        f = e;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeRippingContextConfig(RippingContextConfigRoot* e)
    {
        IntPtr f = new IntPtr((*(int*)e));
        GCHandle p = (GCHandle)f;
        p.Free();
        (*(int*)e) = 0;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe RippingContextConfigRoot* CreateRippingContextConfig(RippingContextConfigRoot* e)
    {
        IntPtr f = (IntPtr)GCHandle.Alloc(null);
        (*(int*)e) = (int)f.ToPointer();
        return e;
    }

    internal static unsafe void TrackPosition_Destroy(BroadcastTrackPosition* e)
    {
        CString_Destroy((ATL.CString*)e);
        return;
    }

    internal static unsafe void TrackEndShoutcastEvent_Destroy(BroadcastTrackEnd_Shoutcast_Event* e)
    {
        TrackEvent_Destroy((BroadcastTrackEvent_Base*)e);
        return;
    }

    internal static unsafe void TrackEndFingerprintEvent_Destroy(BroadcastTrackEnd_Fingerprint_Event* e)
    {
        TrackEvent_Destroy((BroadcastTrackEvent_Base*)e);
        return;
    }

    internal static unsafe int CutTrackDataInfo_GetMirrorCount(CCutTrackDataInfo* e)
    {
        int f = *(int*)((nint)e + 12);
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CutTrackDataInfo_GetNextMirror(CCutTrackDataInfo* e, ATL.CString* mirror)
    {
        CStringList.CNode* node;
        bool f;
        __POSITION** nextPosition;
        ATL.CString* nodeString;
        if ((*(int*)((nint)e + 60)) == 0)
        {
            __POSITION* firstPosition = (__POSITION*)(*(int*)((nint)e + 4));
            *(int*)((nint)e + 60) = (int)firstPosition;
        }
        if ((*(int*)((nint)e + 60)) != 0)
        {
            nextPosition = (__POSITION**)((nint)e + 60);
            node = (CStringList.CNode*)*(int*)nextPosition;
            if (node == null)
            {
                AfxThrowInvalidArgException();
            }
            (*(int*)nextPosition) = (*(int*)node);
            nodeString = (ATL.CString*)((nint)node + 8);

            CString_Assign(mirror, nodeString);
            f = true;
        }
        else
        {
            f = false;
        }

        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CutTrackDataInfo_HasMirrors(CCutTrackDataInfo* e)
    {
        bool f;
        if (CutTrackDataInfo_GetMirrorCount(e) != 0)
        {
            f = true;
        }
        else
        {
            f = false;
        }

        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CutTrackDataInfo_IsState1(CCutTrackDataInfo* e)
    {
        bool f;
        if ((*(int*)((nint)e + 32)) == 1)
        {
            f = true;
        }
        else
        {
            f = false;
        }

        return f;
    }

    internal static unsafe void Ripper_Empty(CRipperBase* e)
    {
        return;
    }

    internal static unsafe uint Ripper_GetStreamType(CRipperBase* e)
    {
        uint f = ServerInfo_GetStreamType(*(int*)((nint)e + 252));
        return f;
    }

    internal static unsafe int Ripper_GetRipMode(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 256);
        return f;
    }

    internal static unsafe CServerInfo* Ripper_GetServerInfo(CRipperBase* e)
    {
        CServerInfo* f = (CServerInfo*)(*(int*)((nint)e + 252));
        return f;
    }

    internal static unsafe int Ripper_GetRequestNumber(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 272);
        return f;
    }

    internal static unsafe CRipperBase.RipperType Ripper_GetType(CRipperBase* e)
    {
        CRipperBase.RipperType f = (CRipperBase.RipperType)(*(int*)((nint)e + 280));
        return f;
    }

    internal static unsafe int Ripper_GetTracks(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 276);
        return f;
    }

    internal static unsafe void Ripper_SetThreadContext(CRipperBase* e, IRippingThreadContext* pRipperThreadContext)
    {
        (*(int*)((nint)e + 284)) = (int)pRipperThreadContext;
    }

    internal static unsafe int Ripper_AlwaysOne(CRipperBase* e)
    {
        int f = 1;
        return f;
    }

    internal static int Ripper_GetCount()
    {
        int e = RipperList_GetCount();
        return e;
    }

    internal static unsafe int Ripper_GetFound(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 352);
        return f;
    }

    internal static unsafe void Ripper_SetFound(CRipperBase* e, int bFound)
    {
        (*(int*)((nint)e + 352)) = bFound;
    }

    internal static unsafe void Ripper_StartTimer(CRipperBase* e)
    {
        if (0 == (*(int*)((nint)e + 244)))
        {
            (*(int*)((nint)e + 244)) = (int)SetTimer(0, 101u, 5000u, 0);
        }
        return;
    }

    internal static unsafe void Ripper_StopTimer(CRipperBase* e)
    {
        if (0 != (*(int*)((nint)e + 244)))
        {
            KillTimer(0, (uint)(*(int*)((nint)e + 244)));
            (*(int*)((nint)e + 244)) = 0;
        }
        return;
    }

    internal static unsafe void Ripper_DeleteFile(CRipperBase* e, ATL.CString* filePath)
    {
        char* fileName;
        int num1 = 3;
        do
        {
            num1--;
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
        } while (num1 > 0);
        return;
    }

    internal static unsafe tWAVEFORMATEX* Ripper_GetWaveFormat(CRipperBase* e)
    {
        tWAVEFORMATEX* f = null;
        return f;
    }

    internal static unsafe uint Ripper_AlwaysZero(CRipperBase* e)
    {
        uint f = 0u;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool Ripper_AlwaysFalse(CRipperBase* e)
    {
        bool f = false;
        return f;
    }

    internal static unsafe void Ripper_OnTrackBeginShoutcast(CRipperBase* e, BroadcastTrackBegin_Shoutcast_Event* beginEvent)
    {
        (*(int*)((nint)e + 532)) = (*(int*)((nint)e + 532)) + 1;
        (*(sbyte*)((nint)e + 528)) = 1;
        return;
    }

    internal static unsafe int Ripper_OnTrackBeginFingerprint(CRipperBase* e, BroadcastTrackBegin_Fingerprint_Event* beginEvent)
    {
        (*(int*)((nint)e + 532)) = (*(int*)((nint)e + 532)) + 1;
        (*(sbyte*)((nint)e + 528)) = 1;
        int f = 0;
        return f;
    }


    internal static unsafe void Ripper_OnTrackEnd(CRipperBase* e, BroadcastTrackEndEvent* endEvent)
    {
        (*(int*)((nint)e + 536)) = (*(int*)((nint)e + 536)) + 1;
        (*(sbyte*)((nint)e + 528)) = 0;
        return;
    }


    internal static unsafe void FreeAssoc(gz* e, gz.CAssoc* A_0)
    {
        CString_Destroy((ATL.CString*)A_0);
        (*(int*)((nint)A_0 + 8)) = (*(int*)((nint)e + 16));
        (*(int*)((nint)e + 16)) = (int)A_0;
        (*(int*)((nint)e + 12)) = (*(int*)((nint)e + 12)) - 1;
        if ((*(int*)((nint)e + 12)) == 0)
        {
            RemoveAll(e);
        }
        return;
    }

    internal static unsafe int CompareElements(ATL.CString* pElement1, char** pElement2)
    {
        int num1;
        char* compare;
        if (pElement1 != null && pElement2 != null)
        {
            num1 = 1;
        }
        else
        {
            num1 = 0;
        }
        int num2 = num1;
        if (num2 == 0)
        {
            AfxThrowInvalidArgException();
        }
        compare = (char*)(*(int*)pElement2);
        int v0;
        if (CString_Compare(pElement1, compare) == 0)
        {
            v0 = 1;
        }
        else
        {
            v0 = 0;
        }
        byte num4 = (byte)(v0);
        int num3 = num4;
        return num3;
    }

    internal static unsafe void SerializeElements(CArchive* ar, CCutTrack* pElements, int nCount)
    {
        uint num1;
        uint num2;
        uint num3;
        CCutTrack* pObj1;
        uint nByteLen14;
        CCutTrack* pObj2;
        uint v2;
        uint num5;
        int num8;
        if (nCount != 0 && pElements == null)
        {
            num8 = 0;
        }
        else
        {
            num8 = 1;
        }
        int num11 = num8;
        if (num11 == 0)
        {
            AfxThrowInvalidArgException();
        }
        int num12;
        if (((*(int*)((nint)ar + 24)) & 1) == 0)
        {
            num12 = 1;
        }
        else
        {
            num12 = 0;
        }
        if (num12 != 0)
        {
            num2 = (uint)nCount;
            pObj2 = pElements;
            while (num2 > 0u)
            {
                uint v1;
                if (num2 < 16777215u)
                {
                    v1 = num2;
                }
                else
                {
                    v1 = 16777215u;
                }
                v2 = v1;
                CArchive_Write(ar, (void*)pObj2, v2 * 128u);
                num2 = num2 - v2;
                pObj2 = (CCutTrack*)((nint)pObj2 + (int)((v2 * 128u)));
            }
        }
        else
        {
            num1 = (uint)nCount;
            pObj1 = pElements;
            while (num1 > 0u)
            {
                uint v0;
                if (num1 < 16777215u)
                {
                    v0 = num1;
                }
                else
                {
                    v0 = 16777215u;
                }
                num3 = v0;
                nByteLen14 = num3 * 128u;
                num5 = CArchive_Read(ar, (void*)pObj1, nByteLen14);
                if (num5 != nByteLen14)
                {
                    AfxThrowArchiveException(3, null);
                }
                num1 = num1 - num3;
                pObj1 = (CCutTrack*)((nint)pObj1 + (int)((num3 * 128u)));
            }
        }

        return;
    }

    internal static unsafe void SerializeElements(CArchive* ar, BroadcastTrackBegin_Fingerprint_Event** pElements, int nCount)
    {
        uint num1;
        uint num2;
        uint num3;
        BroadcastTrackBegin_Fingerprint_Event** pObj1;
        uint nByteLen14;
        BroadcastTrackBegin_Fingerprint_Event** pObj2;
        uint v2;
        uint num5;
        int num8;
        if (nCount != 0 && pElements == null)
        {
            num8 = 0;
        }
        else
        {
            num8 = 1;
        }
        int num11 = num8;
        if (num11 == 0)
        {
            AfxThrowInvalidArgException();
        }
        int num12;
        if (((*(int*)((nint)ar + 24)) & 1) == 0)
        {
            num12 = 1;
        }
        else
        {
            num12 = 0;
        }
        if (num12 != 0)
        {
            num2 = (uint)nCount;
            pObj2 = pElements;
            while (num2 > 0u)
            {
                uint v1;
                if (num2 < 536870911u)
                {
                    v1 = num2;
                }
                else
                {
                    v1 = 536870911u;
                }
                v2 = v1;
                CArchive_Write(ar, (void*)pObj2, v2 * 4u);
                num2 = num2 - v2;
                pObj2 = (BroadcastTrackBegin_Fingerprint_Event**)((nint)pObj2 + (int)((v2 * 4u)));
            }
        }
        else
        {
            num1 = (uint)nCount;
            pObj1 = pElements;
            while (num1 > 0u)
            {
                uint v0;
                if (num1 < 536870911u)
                {
                    v0 = num1;
                }
                else
                {
                    v0 = 536870911u;
                }
                num3 = v0;
                nByteLen14 = num3 * 4u;
                num5 = CArchive_Read(ar, (void*)pObj1, nByteLen14);
                if (num5 != nByteLen14)
                {
                    AfxThrowArchiveException(3, null);
                }
                num1 = num1 - num3;
                pObj1 = (BroadcastTrackBegin_Fingerprint_Event**)((nint)pObj1 + (int)((num3 * 4u)));
            }
        }

        return;
    }



    internal static unsafe int CompareChars(char* _First1, char* _First2, uint _Count)
    {
        char* pObj2 = _First1;
        char* pObj4 = _First2;
        for (uint num1 = _Count; num1 > 0u; num1--)
        {
            if ((*(ushort*)pObj2) != (*(ushort*)pObj4))
            {
                if ((*(ushort*)pObj2) < (*(ushort*)pObj4))
                {
                    return -1;
                }
                return 1;
            }
            pObj2 = (char*)((nint)pObj2 + 2);
            pObj4 = (char*)((nint)pObj4 + 2);
        }
        return 0;
    }

    internal static unsafe void WString_MoveFrom(std.wstring* e, std.wstring* _Right)
    {
        std.wstring* pCObj1;
        uint nbytes0;
        if ((uint)((*(int*)((nint)_Right + 20))) < 8u)
        {
            nbytes0 = (uint)(((*(int*)((nint)_Right + 16)) + 1) * 2);
            if (nbytes0 != 0u)
            {
                memmove((void*)e, (void*)_Right, nbytes0);
            }
        }
        else
        {
            pCObj1 = (std.wstring*)e;
            if (pCObj1 != null)
            {
                (*(int*)pCObj1) = (*(int*)_Right);
            }

            (*(int*)_Right) = 0;
        }
        (*(int*)((nint)e + 16)) = (*(int*)((nint)_Right + 16));
        (*(int*)((nint)e + 20)) = (*(int*)((nint)_Right + 20));
        WString_Tidy(_Right, false, 0u);
        return;
    }

    internal static unsafe void SingleLock_Destroy(CSingleLock* e)
    {
        CSingleLock_Unlock(e);
        return;
    }

    internal static unsafe int CriticalSection_Init(CCriticalSection* e)
    {
        uint num1;
        int num3;
        if (InitializeCriticalSectionAndSpinCount((_RTL_CRITICAL_SECTION*)((nint)e + 8), 0u) == 0)
        {
            num1 = GetLastError();
            uint num2;
            if ((int)num1 <= 0)
            {
                num2 = num1;
            }
            else
            {
                num2 = (num1 & 65535u) | 458752u | 2147483648u;
            }
            num3 = (int)(num2);
        }
        else
        {
            num3 = 0;
        }
        return num3;
    }

    internal static unsafe void LocalTrackEndEvent_Destroy(Local_BroadcastTrackEndEvent* e)
    {
        BroadcastTrackEndEvent* endEvent;
        endEvent = (BroadcastTrackEndEvent*)(*(int*)e);
        if (endEvent != null)
        {
            TrackEvent_Destroy((BroadcastTrackEvent_Base*)endEvent);
            if ((1 & 1) != 0)
            {
                delete((void*)endEvent, 96u);
            }
        }
        (*(long*)((nint)e + 8)) = 0L;
        return;
    }

    internal static unsafe CRuntimeClass* RippingThread_GetRuntimeClass()
    {
        CRuntimeClass* e = CWinThread_GetThisClass();
        return e;
    }

    internal static unsafe int RippingThread_ExitInstance(CRippingThread* e)
    {
        int f = CWinThread_ExitInstance((CWinThread*)e);
        return f;
    }

    internal static unsafe AFX_MSGMAP* RippingThread_GetMessageMap(CRippingThread* e)
    {
        AFX_MSGMAP* f = RippingThread_GetThisMessageMap();
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RippingThread_IsCutTrackState1(CRippingThread* e)
    {
        bool f = CutTrackDataInfo_IsState1((CCutTrackDataInfo*)((nint)e - 72 + 476));
        return f;
    }

    internal static unsafe void RippingThread_BaseCleanup(CRippingThread* e)
    {
        CWinThread_Destroy((CWinThread*)e);
        return;
    }

    internal static unsafe void RippingThread_ReadConfig(CRippingThread* e)
    {
        CAutoRipConfig* config;
        config = GetAutoRipConfig();
        (*(int*)((nint)e + 664)) = cre(config);
        (*(int*)((nint)e + 652)) = crd(config);
        (*(int*)((nint)e + 656)) = crc(config);
        (*(int*)((nint)e + 660)) = crb(config);
        (*(int*)((nint)e + 668)) = cra(config);
        (*(int*)((nint)e + 672)) = cqz(config);
        return;
    }

    internal static unsafe void RippingThread_PostRipModeChange(CRippingThread* e, uint newRipMode)
    {
        uint message = RipModeChangeMessage;
        PostThreadMessageW((uint)(*(int*)((nint)e - 72 + 48)), message, newRipMode, 0);
    }

    internal static unsafe uint RippingThread_GetThreadId(CRippingThread* e)
    {
        uint f = (uint)(*(int*)((nint)e - 72 + 48));
        return f;
    }

    internal static unsafe void RippingThread_GetStreamQuality(CRippingThread* e, CRippingMP3Stream* mp3Stream, CSHServerInfo.StreamType* stType, uint* ui1, uint* ui2, ushort* qualityCode, int* silenceQualityThresholdLevel)
    {
        int num1 = -2;
        (*silenceQualityThresholdLevel) = 30;
        if ((*(int*)stType) == (int)CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP)
        {
            num1 = RTMP3Stream_GetBroadcastQuality((CRTMP3Stream*)mp3Stream, ui1, ui2);
            (*silenceQualityThresholdLevel) = 15;
        }
        else
        {
            num1 = RTMP3Stream_GetQuality((CRTMP3Stream*)mp3Stream, ui1, ui2, silenceQualityThresholdLevel);
        }

        (*qualityCode) = RippingThread_GetQualityCode(e, num1);
        return;
    }

    internal static unsafe BroadcastTrackBegin_Fingerprint_Event* CopyTrackBeginFingerprintEvent(BroadcastTrackBegin_Fingerprint_Event* e, BroadcastTrackBegin_Fingerprint_Event* A_0)
    {
        CopyTrackBeginEvent((BroadcastTrackBeginEvent*)e, (BroadcastTrackBeginEvent*)A_0);
        (*(int*)((nint)e + 96)) = (*(int*)((nint)A_0 + 96));
        (*(int*)((nint)e + 100)) = (*(int*)((nint)A_0 + 100));
        CString_Assign((ATL.CString*)((nint)e + 104), (ATL.CString*)((nint)A_0 + 104));
        BroadcastTrackBegin_Fingerprint_Event* f = e;
        return f;
    }

    internal static unsafe BroadcastTrackBeginEvent* CopyTrackBeginEvent(BroadcastTrackBeginEvent* e, BroadcastTrackBeginEvent* A_0)
    {
        CopyTrackEventBase((BroadcastTrackEvent_Base*)e, (BroadcastTrackEvent_Base*)A_0);
        CString_Assign((ATL.CString*)((nint)e + 80), (ATL.CString*)((nint)A_0 + 80));
        (*(byte*)((nint)e + 84)) = (*(byte*)((nint)A_0 + 84));
        (*(int*)((nint)e + 88)) = (*(int*)((nint)A_0 + 88));
        BroadcastTrackBeginEvent* f = e;
        return f;
    }

    /**
     * The high part of a rip mode made by RipperExpFn.MakeRipMode(hi, flags).
     */
    internal static uint GetHiRipMode(uint ripMode)
    {
        return ripMode >> 16;
    }
}
