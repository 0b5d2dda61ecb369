using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

partial class Module1
{

    internal static unsafe int blv(CWinApp* e)
    {
        int f = ((*(int*)((nint)e + 172)) & 4);
        return f;
    }

    internal static unsafe int blw(CWinApp* e)
    {
        int f = ((*(int*)((nint)e + 172)) & 2);
        return f;
    }

    internal static unsafe int blx(CWinApp* e)
    {
        int f = ((*(int*)((nint)e + 172)) & 1);
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bmd(CRippingThreadContextImpl* e)
    {
        bool f = true;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bme(CRippingThreadContextImpl* e)
    {
        bool f = false;
        return f;
    }

    internal static unsafe int bmf(CRippingThreadContextImpl* e)
    {
        int f = bno((gx*)((nint)e + 4)).StopIfTrackIsLongerThan;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bmg(CRippingThreadContextImpl* e)
    {
        bool f = bno((gx*)((nint)e + 4)).StopIfTrackIsTooLong;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bmh(CRippingThreadContextImpl* e)
    {
        bool f = bno((gx*)((nint)e + 4)).StopIfStationIsFarEast;
        return f;
    }

    internal static unsafe void bmi(CRippingThreadContextImpl* e, ATL.ao* streamUid, eServerStopCode stopCode)
    {
        if (bnk((gw*)((nint)e + 8)) != null)
        {
            bnj((gw*)((nint)e + 8)).OnRipperStopped(new string(cgr((ATL.ay*)streamUid)), (int)(stopCode));
        }
        return;
    }

    internal static unsafe void bmj(CRippingThreadContextImpl* e, ATL.ao* streamUid)
    {
        if (bnk((gw*)((nint)e + 8)) != null)
        {
            bnj((gw*)((nint)e + 8)).OnRipperStarted(new string(cgr((ATL.ay*)streamUid)));
        }
        return;
    }

    internal static unsafe void bmk(CRippingThreadContextImpl* e, ATL.ao* streamUid)
    {
        bnj((gw*)((nint)e + 8)).AddFailedServer(new string(cgr((ATL.ay*)streamUid)));
        return;
    }

    internal static unsafe void bmm(CRippingThreadContextImpl* e, AudioCutterCore.ACStreamParams* @params, ATL.ao* streamUID, ATL.ao* filePath, long startTime, long endTime)
    {
        AutoRip.ContinuousTrackEndInfo f = null;
        if (bnk((gw*)((nint)e + 8)) != null)
        {
            f = new AutoRip.ContinuousTrackEndInfo();
            f.tormeraID = new string(cgr((ATL.ay*)((nint)@params + 24)));
            f.bitrate = *(int*)((nint)@params + 16);
            f.category = new string(cgr((ATL.ay*)((nint)@params + 32)));
            f.cover = new string(cgr((ATL.ay*)((nint)@params + 36)));
            f.endTime = endTime;
            f.startTime = startTime;
            f.filePath = new string(cgr((ATL.ay*)filePath));
            f.name = new string(cgr((ATL.ay*)((nint)@params + 28)));
            f.source = new string(cgr((ATL.ay*)((nint)@params + 44)));
            f.stationName = new string(cgr((ATL.ay*)((nint)@params + 8)));
            f.streamType = (AutoRip.ContinuousTrackEndInfo.StreamType) ((*(int*)@params));
            f.streamuid = new string(cgr((ATL.ay*)streamUID));
            f.year = new string(cgr((ATL.ay*)((nint)@params + 40)));

            bnj((gw*)((nint)e + 8)).OnContinousRippingEnd(f);
        }
        return;
    }

    internal static unsafe void bmo(CRippingThreadContextImpl* e, MP3_BUFFER* pMp3Buff)
    {
        if (bnk((gw*)((nint)e + 8)) != null)
        {
            nint f = new IntPtr((void*)pMp3Buff);
            bnj((gw*)((nint)e + 8)).ManagedRadioBussinessLogic.PlayMp3Buffer(f);
        }
        return;
    }

    internal static unsafe void bmp(CRippingThreadContextImpl* e, ATL.ao* streamUID, [MarshalAs(UnmanagedType.U1)] bool isRecording, [MarshalAs(UnmanagedType.U1)] bool isContinous, [MarshalAs(UnmanagedType.U1)] bool isPlaying)
    {
        bnj((gw*)((nint)e + 8)).UpdateRipModeChanged(new string(cgr((ATL.ay*)streamUID)), isRecording, isContinous, isPlaying);
        return;
    }

    internal static unsafe void bmq(CRippingThreadContextImpl* e, ATL.ao* streamUid, CCutTrack* cutTrack, [MarshalAs(UnmanagedType.U1)] bool startTrack, [MarshalAs(UnmanagedType.U1)] bool isContinous)
    {
        AutoRip.TrackName f = null;
        f = new AutoRip.TrackName();
        f.isStarting = startTrack;
        f.artist = new string(cgr((ATL.ay*)((nint)cutTrack + 112)));
        f.title = new string(cgr((ATL.ay*)((nint)cutTrack + 116)));
        f.songId = new string(cgr((ATL.ay*)((nint)cutTrack + 80)));
        f.isContinous = isContinous;

        bnj((gw*)((nint)e + 8)).UpdateTrackName(new string(cgr((ATL.ay*)streamUid)), f);
        return;
    }

    internal static unsafe void bmr(CRippingThreadContextImpl* e, ATL.ao* streamUID, int status)
    {
        bnj((gw*)((nint)e + 8)).UpdateServerStatus(new string(cgr((ATL.ay*)streamUID)), status);
        return;
    }

    internal static unsafe void bms(CRippingThreadContextImpl* e, ATL.ao* streamUID, [MarshalAs(UnmanagedType.U1)] bool justStatrted)
    {
        bnj((gw*)((nint)e + 8)).UpdateJustStartedState(new string(cgr((ATL.ay*)streamUID)), justStatrted);
        return;
    }

    internal static unsafe void bmt(CRippingThreadContextImpl* e, ATL.ao* streamUID, uint dwnDytes)
    {
        ulong f = (ulong)dwnDytes;
        bnj((gw*)((nint)e + 8)).UpdateDownloadedBytes(new string(cgr((ATL.ay*)streamUID)), (long)f);
        return;
    }


    internal static unsafe void bmx(CRippingThreadContextImpl* e, ATL.ao* streamUid, uint ripMode, [MarshalAs(UnmanagedType.U1)] bool start)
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

        bnj((gw*)((nint)e + 8)).ReportRecordState(new string(cgr((ATL.ay*)streamUid)), f, start);
        return;
    }

    internal static unsafe void bmy(CRippingThreadContextImpl* e, ATL.ao* streamUid, [MarshalAs(UnmanagedType.U1)] bool start)
    {
        bnj((gw*)((nint)e + 8)).ReportPlayState(new string(cgr((ATL.ay*)streamUid)), start);
        return;
    }

    internal static unsafe AutoRip.Broadcast_TrackPosition bna(BroadcastTrackPosition* pos)
    {
        AutoRip.Broadcast_TrackPosition e = null;
        e = new AutoRip.Broadcast_TrackPosition();
        e.characteristicSequence = new string(cgr((ATL.ay*)pos));
        e.sequenceOffset = *(long*)((nint)pos + 8);
        e.bytecount = *(long*)((nint)pos + 16);
        e.bytecountLocal = *(long*)((nint)pos + 24);
        e.time = *(long*)((nint)pos + 32);
        e.pollutedPart = *(int*)((nint)pos + 40);
        e.pollutedPartMs = *(int*)((nint)pos + 44);
        AutoRip.Broadcast_TrackPosition f = e;
        return f;
    }

    internal static unsafe void bnb(CRippingThreadContextImpl* e, ATL.ao* streamUID, ATL.ao* mirrorUrl, ATL.ao* icyHeader, ulong timeStamp, [MarshalAs(UnmanagedType.U1)] bool isWishHunting, int requestNumber)
    {
        bnj((gw*)((nint)e + 8)).ReportBroadcastStreamConnectionSucceeded(new string(cgr((ATL.ay*)streamUID)), new string(cgr((ATL.ay*)mirrorUrl)), new string(cgr((ATL.ay*)icyHeader)), (long)timeStamp, requestNumber, isWishHunting);
        return;
    }

    internal static unsafe void bnc(CRippingThreadContextImpl* e, ATL.ao* streamUID, ATL.ao* reason, ATL.ao* mirrorUrl, int requestNumber)
    {
        bnj((gw*)((nint)e + 8)).ReportBroadcastStreamConnectionEnded(new string(cgr((ATL.ay*)streamUID)), new string(cgr((ATL.ay*)reason)), new string(cgr((ATL.ay*)mirrorUrl)), requestNumber);
        return;
    }

    internal static unsafe void bnd(CRippingThreadContextImpl* e, ATL.ao* streamUID, ATL.ao* mirrorUrl, ATL.ao* httpStatus, int requestNumber)
    {
        bnj((gw*)((nint)e + 8)).ReportBroadcastStreamConnectionFailed(new string(cgr((ATL.ay*)streamUID)), new string(cgr((ATL.ay*)mirrorUrl)), new string(cgr((ATL.ay*)httpStatus)), requestNumber);
        return;
    }

    internal static unsafe void bne(CRippingThreadContextImpl* e, ATL.ao* streamUID, ATL.ao* tagstring, BroadcastTrackPosition* pos, int requestNumber)
    {
        bnj((gw*)((nint)e + 8)).ReportBroadcastTagChanged(new string(cgr((ATL.ay*)streamUID)), new string(cgr((ATL.ay*)tagstring)), bna(pos), requestNumber);
        return;
    }

    internal static unsafe void bnf(CRippingThreadContextImpl* e, ATL.ao* streamId, ATL.ao* songId, BroadcastTrackPosition* pos, ATL.ao* quality, int silenceQualityThresholdLevel, int requestNumber)
    {
        bnj((gw*)((nint)e + 8)).ReportBroadcastTrackCutBegin(new string(cgr((ATL.ay*)streamId)), new string(cgr((ATL.ay*)songId)), bna(pos), new string(cgr((ATL.ay*)quality)), silenceQualityThresholdLevel, requestNumber);
        return;
    }

    internal static unsafe void bng(CRippingThreadContextImpl* e, ATL.ao* streamId, ATL.ao* songId, BroadcastTrackPosition* pos, ATL.ao* quality, int silenceQualityThresholdLevel, int requestNumber)
    {
        bnj((gw*)((nint)e + 8)).ReportBroadcastTrackCutEnd(new string(cgr((ATL.ay*)streamId)), new string(cgr((ATL.ay*)songId)), bna(pos), new string(cgr((ATL.ay*)quality)), silenceQualityThresholdLevel, requestNumber);
        return;
    }

    internal static unsafe void bni(CRippingThreadContextImpl* e, ATL.ao* streamId, ATL.ao* songId, ATL.ao* medialoadItemId, ATL.ao* medialoadItemWishlistUid)
    {
        bnj((gw*)((nint)e + 8)).ReportCutEndFailed(new string(cgr((ATL.ay*)streamId)), new string(cgr((ATL.ay*)songId)), new string(cgr((ATL.ay*)medialoadItemId)), new string(cgr((ATL.ay*)medialoadItemWishlistUid)));
        return;
    }


    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.IRadioBussinessLogic bnj(gw* e)
    {
        AutoRip.IRadioBussinessLogic f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle t = (GCHandle)p;
        f = (AutoRip.IRadioBussinessLogic)t.Target;
        return f;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.IRadioBussinessLogic bnk(gw* e)
    {
        AutoRip.IRadioBussinessLogic f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle t = (GCHandle)p;
        f = (AutoRip.IRadioBussinessLogic)t.Target;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe gw* bnl(gw* e, AutoRip.IRadioBussinessLogic t)
    {
        gw* f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle v = (GCHandle)p;
        v.Target = t;
        f = e;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void bnm(gw* e)
    {
        IntPtr f = new IntPtr((*(int*)e));
        GCHandle p = (GCHandle)f;
        p.Free();
        (*(int*)e) = 0;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe gw* bnn(gw* e)
    {
        IntPtr f = (IntPtr)GCHandle.Alloc(null);
        (*(int*)e) = (int)f.ToPointer();
        return e;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AutoRip.RippingContextConfig bno(gx* e)
    {
        AutoRip.RippingContextConfig f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle t = (GCHandle)p;
        f = (AutoRip.RippingContextConfig)t.Target;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe gx* bnp(gx* e, AutoRip.RippingContextConfig t)
    {
        gx* f;

        IntPtr p = new IntPtr((*(int*)e));
        GCHandle v = (GCHandle)p;
        v.Target = t;
        f = e;
        return f;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void bnq(gx* e)
    {
        IntPtr f = new IntPtr((*(int*)e));
        GCHandle p = (GCHandle)f;
        p.Free();
        (*(int*)e) = 0;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe gx* bnr(gx* e)
    {
        IntPtr f = (IntPtr)GCHandle.Alloc(null);
        (*(int*)e) = (int)f.ToPointer();
        return e;
    }

    internal static unsafe void bnu(BroadcastTrackPosition* e)
    {
        cgu((ATL.ao*)e);
        return;
    }

    internal static unsafe void bnz(BroadcastTrackEnd_Shoutcast_Event* e)
    {
        bnv((BroadcastTrackEvent_Base*)e);
        return;
    }

    internal static unsafe void boa(BroadcastTrackEnd_Fingerprint_Event* e)
    {
        bnv((BroadcastTrackEvent_Base*)e);
        return;
    }

    internal static unsafe int bod(CCutTrackDataInfo* e)
    {
        int f = *(int*)((nint)e + 12);
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool boe(CCutTrackDataInfo* e, ATL.ao* mirror)
    {
        CStringList.CNode* node;
        bool f;
        __POSITION** nextPosition;
        ATL.ao* nodeString;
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
            nodeString = (ATL.ao*)((nint)node + 8);

            cgt(mirror, nodeString);
            f = true;
        }
        else
        {
            f = false;
        }

        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bof(CCutTrackDataInfo* e)
    {
        bool f;
        if (bod(e) != 0)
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
    internal static unsafe bool bog(CCutTrackDataInfo* e)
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

    internal static unsafe void bpd(CRipperBase* e)
    {
        return;
    }

    internal static unsafe uint bpn(CRipperBase* e)
    {
        uint f = cpx(*(int*)((nint)e + 252));
        return f;
    }

    internal static unsafe int bpo(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 256);
        return f;
    }

    internal static unsafe CServerInfo* bpp(CRipperBase* e)
    {
        CServerInfo* f = (CServerInfo*)(*(int*)((nint)e + 252));
        return f;
    }

    internal static unsafe int bpr(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 272);
        return f;
    }

    internal static unsafe CRipperBase.RipperType bps(CRipperBase* e)
    {
        CRipperBase.RipperType f = (CRipperBase.RipperType)(*(int*)((nint)e + 280));
        return f;
    }

    internal static unsafe int bpu(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 276);
        return f;
    }

    internal static unsafe void bpv(CRipperBase* e, IRippingThreadContext* pRipperThreadContext)
    {
        (*(int*)((nint)e + 284)) = (int)pRipperThreadContext;
    }

    internal static unsafe int bpy(CRipperBase* e)
    {
        int f = 1;
        return f;
    }

    internal static int bqj()
    {
        int e = cdj();
        return e;
    }

    internal static unsafe int bqm(CRipperBase* e)
    {
        int f = *(int*)((nint)e + 352);
        return f;
    }

    internal static unsafe void bqn(CRipperBase* e, int bFound)
    {
        (*(int*)((nint)e + 352)) = bFound;
    }

    internal static unsafe void bqo(CRipperBase* e)
    {
        if (0 == (*(int*)((nint)e + 244)))
        {
            (*(int*)((nint)e + 244)) = (int)SetTimer(0, 101u, 5000u, 0);
        }
        return;
    }

    internal static unsafe void bqp(CRipperBase* e)
    {
        if (0 != (*(int*)((nint)e + 244)))
        {
            KillTimer(0, (uint)(*(int*)((nint)e + 244)));
            (*(int*)((nint)e + 244)) = 0;
        }
        return;
    }

    internal static unsafe void bqt(CRipperBase* e, ATL.ao* filePath)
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
            fileName = cgr((ATL.ay*)filePath);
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

    internal static unsafe tWAVEFORMATEX* brb(CRipperBase* e)
    {
        tWAVEFORMATEX* f = null;
        return f;
    }

    internal static unsafe uint brd(CRipperBase* e)
    {
        uint f = 0u;
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool brg(CRipperBase* e)
    {
        bool f = false;
        return f;
    }

    internal static unsafe void bri(CRipperBase* e, BroadcastTrackBegin_Shoutcast_Event* beginEvent)
    {
        (*(int*)((nint)e + 532)) = (*(int*)((nint)e + 532)) + 1;
        (*(sbyte*)((nint)e + 528)) = 1;
        return;
    }

    internal static unsafe int brj(CRipperBase* e, BroadcastTrackBegin_Fingerprint_Event* beginEvent)
    {
        (*(int*)((nint)e + 532)) = (*(int*)((nint)e + 532)) + 1;
        (*(sbyte*)((nint)e + 528)) = 1;
        int f = 0;
        return f;
    }


    internal static unsafe void brl(CRipperBase* e, BroadcastTrackEndEvent* endEvent)
    {
        (*(int*)((nint)e + 536)) = (*(int*)((nint)e + 536)) + 1;
        (*(sbyte*)((nint)e + 528)) = 0;
        return;
    }


    internal static unsafe void bss(gz* e, gz.CAssoc* A_0)
    {
        cgu((ATL.ao*)A_0);
        (*(int*)((nint)A_0 + 8)) = (*(int*)((nint)e + 16));
        (*(int*)((nint)e + 16)) = (int)A_0;
        (*(int*)((nint)e + 12)) = (*(int*)((nint)e + 12)) - 1;
        if ((*(int*)((nint)e + 12)) == 0)
        {
            bsr(e);
        }
        return;
    }

    internal static unsafe int bsu(ATL.ao* pElement1, char** pElement2)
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
        if (chg(pElement1, compare) == 0)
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

    internal static unsafe void bsv(CArchive* ar, CCutTrack* pElements, int nCount)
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
                cos(ar, (void*)pObj2, v2 * 128u);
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
                num5 = cor(ar, (void*)pObj1, nByteLen14);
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

    internal static unsafe void bsw(CArchive* ar, BroadcastTrackBegin_Fingerprint_Event** pElements, int nCount)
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
                cos(ar, (void*)pObj2, v2 * 4u);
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
                num5 = cor(ar, (void*)pObj1, nByteLen14);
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



    internal static unsafe int btb(char* _First1, char* _First2, uint _Count)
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

    internal static unsafe void btc(std.ax* e, std.ax* _Right)
    {
        std.ax* pCObj1;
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
            pCObj1 = (std.ax*)e;
            if (pCObj1 != null)
            {
                (*(int*)pCObj1) = (*(int*)_Right);
            }

            (*(int*)_Right) = 0;
        }
        (*(int*)((nint)e + 16)) = (*(int*)((nint)_Right + 16));
        (*(int*)((nint)e + 20)) = (*(int*)((nint)_Right + 20));
        bcj(_Right, false, 0u);
        return;
    }

    internal static unsafe void btd(CSingleLock* e)
    {
        cpy(e);
        return;
    }

    internal static unsafe int btl(CCriticalSection* e)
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

    internal static unsafe void btn(Local_BroadcastTrackEndEvent* e)
    {
        BroadcastTrackEndEvent* endEvent;
        endEvent = (BroadcastTrackEndEvent*)(*(int*)e);
        if (endEvent != null)
        {
            bnv((BroadcastTrackEvent_Base*)endEvent);
            if ((1 & 1) != 0)
            {
                delete((void*)endEvent, 96u);
            }
        }
        (*(long*)((nint)e + 8)) = 0L;
        return;
    }

    internal static unsafe CRuntimeClass* buc()
    {
        CRuntimeClass* e = crv();
        return e;
    }

    internal static unsafe int buj(CRippingThread* e)
    {
        int f = crp((CWinThread*)e);
        return f;
    }

    internal static unsafe AFX_MSGMAP* buk(CRippingThread* e)
    {
        AFX_MSGMAP* f = bul();
        return f;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool bun(CRippingThread* e)
    {
        bool f = bog((CCutTrackDataInfo*)((nint)e - 72 + 476));
        return f;
    }

    internal static unsafe void bur(CRippingThread* e)
    {
        crm((CWinThread*)e);
        return;
    }

    internal static unsafe void buv(CRippingThread* e)
    {
        CAutoRipConfig* config;
        config = cni();
        (*(int*)((nint)e + 664)) = cre(config);
        (*(int*)((nint)e + 652)) = crd(config);
        (*(int*)((nint)e + 656)) = crc(config);
        (*(int*)((nint)e + 660)) = crb(config);
        (*(int*)((nint)e + 668)) = cra(config);
        (*(int*)((nint)e + 672)) = cqz(config);
        return;
    }

    internal static unsafe void bva(CRippingThread* e, uint newRipMode)
    {
        uint message = amv;
        PostThreadMessageW((uint)(*(int*)((nint)e - 72 + 48)), message, newRipMode, 0);
    }

    internal static unsafe uint bvb(CRippingThread* e)
    {
        uint f = (uint)(*(int*)((nint)e - 72 + 48));
        return f;
    }

    internal static unsafe void bve(CRippingThread* e, CRippingMP3Stream* mp3Stream, CSHServerInfo.StreamType* stType, uint* ui1, uint* ui2, ushort* qualityCode, int* silenceQualityThresholdLevel)
    {
        int num1 = -2;
        (*silenceQualityThresholdLevel) = 30;
        if ((*(int*)stType) == (int)CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP)
        {
            num1 = cqp((CRTMP3Stream*)mp3Stream, ui1, ui2);
            (*silenceQualityThresholdLevel) = 15;
        }
        else
        {
            num1 = cqo((CRTMP3Stream*)mp3Stream, ui1, ui2, silenceQualityThresholdLevel);
        }

        (*qualityCode) = buq(e, num1);
        return;
    }

    internal static unsafe BroadcastTrackBegin_Fingerprint_Event* bvg(BroadcastTrackBegin_Fingerprint_Event* e, BroadcastTrackBegin_Fingerprint_Event* A_0)
    {
        bvh((BroadcastTrackBeginEvent*)e, (BroadcastTrackBeginEvent*)A_0);
        (*(int*)((nint)e + 96)) = (*(int*)((nint)A_0 + 96));
        (*(int*)((nint)e + 100)) = (*(int*)((nint)A_0 + 100));
        cgt((ATL.ao*)((nint)e + 104), (ATL.ao*)((nint)A_0 + 104));
        BroadcastTrackBegin_Fingerprint_Event* f = e;
        return f;
    }

    internal static unsafe BroadcastTrackBeginEvent* bvh(BroadcastTrackBeginEvent* e, BroadcastTrackBeginEvent* A_0)
    {
        CopyTrackEventBase((BroadcastTrackEvent_Base*)e, (BroadcastTrackEvent_Base*)A_0);
        cgt((ATL.ao*)((nint)e + 80), (ATL.ao*)((nint)A_0 + 80));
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
