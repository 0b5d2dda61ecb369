// Stand-in for the native ripper engine (RipperDll's exports, RipperExpFn, and the engine functions the module calls).
// It is not a rebuild: it keeps the engine objects, starts and stops "rippers" that report through the ripping context
// as the native ripper does, and records what the rip page, decoder, statistics and UI-config calls were given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/** State of the engine stand-in, for callers to read back. */
internal static unsafe class RipperEngine
{
    /** Calls that the engine only records, in order: "name argument...". */
    public static readonly List<string> Log = new List<string>();

    /** Rippers started and not stopped. */
    public static readonly List<nint> Rippers = new List<nint>();

    /** The last rip page and music-finder tab the engine created. */
    public static CRipPage* RipPage;
    public static CMusicFinderTab* MusicFinderTab;

    public static IAudioCore* AudioCore;
    public static CTranslatableStrings* TranslatableStrings;

    static CAutoRipConfig* s_config;
    static ITormeraManager* s_manager;

    public static CAutoRipConfig* Config
    {
        get
        {
            if (s_config == null)
                s_config = (CAutoRipConfig*)NativeHeap.Alloc((uint)sizeof(CAutoRipConfig));
            return s_config;
        }
    }

    public static ITormeraManager* Manager
    {
        get
        {
            if (s_manager == null)
                s_manager = (ITormeraManager*)NativeHeap.Alloc((uint)sizeof(ITormeraManager));
            return s_manager;
        }
    }
}

internal static unsafe class RipperExpFn
{
    #region libxml2

    [DllImport("libxml2.so.2")]
    public static extern void xmlInitParser();

    [DllImport("libxml2.so.2")]
    public static extern void xmlCheckVersion(int version);

    [DllImport("libxml2.so.2")]
    public static extern int* __xmlSaveNoEmptyTags();

    [DllImport("libxml2.so.2")]
    public static extern void xmlCleanupParser();

    #endregion

    /** The module's registered window message that carries an MP3_BUFFER to the rip page. */
    public static uint PlayMp3BufferMessage = 0x8000u + 101u;

    public static char* GetStringBuffer(ATL.CString* str) { return Module1.CSimpleString_GetString((ATL.CSimpleString*)str); }

    /** A rip mode: the ripping kind in the high word, its flags in the low word. */
    public static uint MakeRipMode(ushort hi, ushort flags) { return ((uint)hi << 16) | flags; }

    public static CAutoRipConfig* GetRippingContextConfig() { return RipperEngine.Config; }

    public static bool RippingConfig_StopIfTrackIsTooLong(CAutoRipConfig* config) { return config->m_bStopIfTrackIsTooLong != 0; }

    public static uint RippingConfig_StopIfTrackIsLongerThan(CAutoRipConfig* config) { return config->m_nStopIfTrackIsLongerThan; }

    public static bool RippingConfig_StopIfStationIsFarEast(CAutoRipConfig* config) { return config->m_bStopIfStationIsFarEast != 0; }

    public static ITormeraManager* ITormeraManager_Instance() { return RipperEngine.Manager; }

    /** Starts a ripper for the server info in the rip mode; it reports its start through the ripping context. */
    public static CRipperBase* ITormeraManager_StartRipping(ITormeraManager* manager, CServerInfo* info, uint ripMode, bool wishHunting, IRippingThreadContext* context)
    {
        var ripper = (CRipperBase*)Module1.@new((uint)sizeof(CRipperBase));
        var own = (CServerInfo*)Module1.@new((uint)sizeof(CServerInfo));
        Module1.CString_Assign(&own->m_strUID, &info->m_strUID);
        Module1.CString_Assign(&own->m_strRecordingJobComment, &info->m_strRecordingJobComment);
        own->m_streamType = info->m_streamType;
        info = own;
        ripper->m_pServerInfo = (int)info;
        ripper->m_nRipMode = ripMode;
        ripper->m_nRequestNumber = 1;
        ripper->m_type = info->m_streamType == CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP ? CRipperBase.RipperType.Fingerprint : CRipperBase.RipperType.Shoutcast;
        Module1.Ripper_SetThreadContext(ripper, context);
        RipperEngine.Rippers.Add((nint)ripper);

        var ctx = (CRippingThreadContextImpl*)context;
        var uid = &info->m_strUID;
        Module1.RippingThreadContext_OnRipperStarted(ctx, uid);
        if ((ripMode & 128u) != 0)
            Module1.RippingThreadContext_ReportPlayState(ctx, uid, true);
        else
            Module1.RippingThreadContext_ReportRecordState(ctx, uid, ripMode, true);
        return ripper;
    }

    public static void CRipperBase_ResetRequestNumber(CRipperBase* ripper) { ripper->m_nRequestNumber = 0; }

    public static void CServerInfo_SetRecordingJobComment(CServerInfo* info, ATL.CAtlString* comment)
    {
        Module1.CString_Assign(&info->m_strRecordingJobComment, (ATL.CString*)comment);
    }

    public static CRippingThreadContextImpl* CRippingThreadContextImpl_Create()
    {
        return (CRippingThreadContextImpl*)Module1.@new((uint)sizeof(CRippingThreadContextImpl));
    }

    /** The rip page, with its window and the radio data model in its gcroot at +188. */
    public static CRipPage* CRipPage_Create(AutoRip.IRadioDataModel dataModel)
    {
        var page = (CRipPage*)Module1.@new((uint)sizeof(CRipPage));
        page->hWnd = Mfc.NewWindowHandle();
        *(int*)((byte*)page + 188) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(dataModel));
        return RipperEngine.RipPage = page;
    }

    /** Stops every ripper started; each reports its stop through its ripping context. */
    public static void CRipPage_StopAllRipping(CRipPage* page)
    {
        var rippers = RipperEngine.Rippers.ToArray();
        RipperEngine.Rippers.Clear();
        foreach (CRipperBase* ripper in rippers)
        {
            var info = (CServerInfo*)(nint)ripper->m_pServerInfo;
            Module1.RippingThreadContext_OnRipperStopped((CRippingThreadContextImpl*)(nint)ripper->m_pThreadContext, &info->m_strUID, eServerStopCode.UserRequest);
        }
    }

    public static void CRipPage_OnPlayPause(CRipPage* page, bool pause) { Module1.RipPage_SetPause(page, pause); }

    public static CMusicFinderTab* CMusicFinderTab_Create()
    {
        var tab = (CMusicFinderTab*)Module1.@new((uint)sizeof(CMusicFinderTab));
        *(int*)((byte*)tab + 8) = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return RipperEngine.MusicFinderTab = tab;
    }

    /// <summary>
    /// Win32 PostMessage puts the message in a queue and returns 0 on failure, such as an invalid
    /// window, and this stub only appends it to Win32.Posted and returns 1 for any handle, null
    /// included.
    /// </summary>
    public static int PostMessageW(HWND__* hWnd, uint message, void* wParam, long lParam)
    {
        Win32.Posted.Add(new tagMSG { hwnd = hWnd, message = message, wParam = (nuint)wParam, lParam = (nint)lParam });
        return 1;
    }

    public static void MP3_BUFFER_Destroy(MP3_BUFFER* buffer)
    {
        Module1.free((void*)(nint)buffer->m_pData);
        buffer->m_pData = 0;
    }

    public static void delete(void* p, uint size) { Module1.delete(p, size); }

    public static void CutStatistics_Collect() { RipperEngine.Log.Add("CutStatistics_Collect"); }

    public static void CutStatistics_Upload() { RipperEngine.Log.Add("CutStatistics_Upload"); }

    public static void SetAudioCore(IAudioCore* audioCore) { RipperEngine.AudioCore = audioCore; }

    public static void AutoRipFileProperties_Destroy(AutoRipFileProperties* props)
    {
        for (int offset = 0; offset < 24; offset += 4)
            Module1.CString_Destroy((ATL.CString*)((byte*)props + offset));
    }

    public static void TranslatableStrings_setTranslatableStringsCont(CTranslatableStrings* strings) { RipperEngine.TranslatableStrings = strings; }

    public static void CUIConfig2_FillBusinessLogicConfig(RSConfig* config) { RipperEngine.Log.Add("CUIConfig2_FillBusinessLogicConfig"); }

    public static void CUIConfig2_fillButtonDialogData(RSConfig* config, bool all) { RipperEngine.Log.Add("CUIConfig2_fillButtonDialogData " + all); }

    public static void CUIConfig2_ReadHistoryButtonConfig(RSConfig* config) { RipperEngine.Log.Add("CUIConfig2_ReadHistoryButtonConfig"); }

    public static void CUIConfig2_FillSpyDialogConfig(RSConfig* config) { RipperEngine.Log.Add("CUIConfig2_FillSpyDialogConfig"); }

    public static void CUIConfig2_FillPanelConfig(RSConfig* config) { RipperEngine.Log.Add("CUIConfig2_FillPanelConfig"); }
}

partial class Module1
{
    /** Registered thread messages of the ripping threads. */
    internal static uint TrackEndFingerprintMessage = 0x8000u + 1u, TrackEndMessage = 0x8000u + 2u, RipModeChangeMessage = 0x8000u + 3u, TrackEndFingerprintMessage2 = 0x8000u + 4u, RipModeChangeMessage2 = 0x8000u + 5u;

    /** BroadcastTrackEvent_Base constructor: empty strings, zero position. */
    internal static unsafe void TrackEvent_Construct(BroadcastTrackEvent_Base* e)
    {
        for (int i = 0; i < sizeof(BroadcastTrackEvent_Base); i += 4)
            *(int*)((byte*)e + i) = 0;
    }

    /** BroadcastTrackEvent_Base destructor. */
    internal static unsafe void TrackEvent_Destroy(BroadcastTrackEvent_Base* e)
    {
        for (int offset = 0; offset < 28; offset += 4)
            CString_Destroy((ATL.CString*)((byte*)e + offset));
        TrackPosition_Destroy(&e->Position);
    }

    /** CRipperBase::OnTrackEnd for a fingerprint-cut track. */
    internal static unsafe void Ripper_OnTrackEndFingerprint(CRipperBase* e, BroadcastTrackEnd_Fingerprint_Event* endEvent) { Ripper_OnTrackEnd(e, (BroadcastTrackEndEvent*)endEvent); }

    /** CMap::RemoveAll when the last association is freed. */
    internal static unsafe void RemoveAll(hg* map) { map->m_pFreeList = null; map->m_pHashTable = 0; }

    /// <summary>
    /// MFC's CMap::RemoveAll also frees the hash table and every association, destroys their keys
    /// and values and sets m_nCount to 0, and this stub, like the hg overload, only clears the free
    /// list and the hash table field.
    /// </summary>
    internal static unsafe void RemoveAll(hh* map) { map->m_pFreeList = null; map->m_pHashTable = 0; }

    /// <summary>
    /// For gz the same two fields are cleared by raw offset, +16 and +4 of its 28 bytes, and
    /// nothing is freed.
    /// </summary>
    internal static unsafe void RemoveAll(gz* map) { *(int*)((byte*)map + 16) = 0; *(int*)((byte*)map + 4) = 0; }

    /** The decoder's wave format. */
    internal static unsafe tWAVEFORMATEX* GetWaveFormat(int decoder) { return (tWAVEFORMATEX*)(nint)decoder; }

    /** CMusicFinderTab: search by station, and by playlist. */
    internal static unsafe void MusicFinderTab_SearchByStation(CMusicFinderTab* tab, ATL.CString* text, bool exact) { RipperEngine.Log.Add("SearchByStation " + GetText(text) + " " + exact); }

    internal static unsafe void MusicFinderTab_SearchByPlaylist(CMusicFinderTab* tab, ATL.CString* text) { RipperEngine.Log.Add("SearchByPlaylist " + GetText(text)); }

    /** Rip page shutdown steps. */
    internal static void CloseConfigSection(int section) { RipperEngine.Log.Add("CloseConfigSection " + section); }

    internal static unsafe void PropertyPage_OnDestroy(CRipPage* page) { RipperEngine.Log.Add("CPropertyPage::OnDestroy"); }

    internal static void ReleaseRadioPlaylist() { RipperEngine.Log.Add("ReleaseRadioPlaylist"); }

    internal static unsafe void RemovePanelConfigListener(IRSConfigListener* l) { RipperEngine.Log.Add("RemoveConfigListener panel"); }

    internal static unsafe void RemoveSpyConfigListener(IRSConfigListener* l) { RipperEngine.Log.Add("RemoveConfigListener spy"); }

    internal static unsafe void RemoveHistoryConfigListener(IRSConfigListener* l) { RipperEngine.Log.Add("RemoveConfigListener history"); }

    internal static unsafe void RipPage_KillTimers(CWnd* page) { RipperEngine.Log.Add("KillTimers"); }

    internal static unsafe void StopAllRipping() { RipperExpFn.CRipPage_StopAllRipping(null); }

    /** The decoder manager. */
    internal static unsafe void DecoderManager_SetVolume(CDecoderManager* dm, int volume) { dm->m_nVolume = volume; }

    internal static unsafe void DecoderManager_Stop(CDecoderManager* dm) { dm->m_bStopped = 1; }

    internal static unsafe void DecoderManager_SetPause(CDecoderManager* dm, bool pause) { dm->m_bPaused = pause ? 1 : 0; }

    internal static unsafe void DecoderManager_PlayBuffer(CDecoderManager* dm, MP3_BUFFER* buffer) { dm->m_nBuffersPlayed++; }

    internal static unsafe void MP3Buffer_Destroy(MP3_BUFFER* buffer) { RipperExpFn.MP3_BUFFER_Destroy(buffer); }

    /** CAutoRipConfig: the auto rip settings and the ripping thread settings read from it. */
    internal static unsafe CAutoRipConfig* GetAutoRipConfig() { return RipperEngine.Config; }

    internal static unsafe int cqz(CAutoRipConfig* c) { return c->m_threadSettings[0]; }

    internal static unsafe int cra(CAutoRipConfig* c) { return c->m_threadSettings[1]; }

    internal static unsafe int crb(CAutoRipConfig* c) { return c->m_threadSettings[2]; }

    internal static unsafe int crc(CAutoRipConfig* c) { return c->m_threadSettings[3]; }

    internal static unsafe int crd(CAutoRipConfig* c) { return c->m_threadSettings[4]; }

    internal static unsafe int cre(CAutoRipConfig* c) { return c->m_threadSettings[5]; }

    /** CRTMP3Stream quality of the last track: shoutcast, and broadcast. */
    internal static unsafe int RTMP3Stream_GetQuality(CRTMP3Stream* s, uint* a, uint* b, int* level) { return 0; }

    internal static unsafe int RTMP3Stream_GetBroadcastQuality(CRTMP3Stream* s, uint* a, uint* b)
    {
        *a = s->m_nQuality1;
        *b = s->m_nQuality2;
        return 0;
    }

    /** CRippingThread: quality code of a quality result. */
    internal static unsafe ushort RippingThread_GetQualityCode(CRippingThread* t, int quality) { return (ushort)quality; }

    /** CServerInfo::GetStreamType */
    internal static unsafe uint ServerInfo_GetStreamType(int info) { return (uint)((CServerInfo*)(nint)info)->m_streamType; }

    /** Rippers running. */
    internal static int RipperList_GetCount() { return RipperEngine.Rippers.Count; }

    /** Wishlist's native SetAudioCore. */
    internal static unsafe void SetAudioCore(IAudioCore* audioCore) { RipperExpFn.SetAudioCore(audioCore); }
}
