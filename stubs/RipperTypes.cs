// Stand-in for the native ripper engine's C++ types (RipperDll, AutoRip and Wishlist native code), as structs with
// the sizes and the fields at the 32-bit offsets that the module reads.
using System.Runtime.InteropServices;

/** CRipperBase: its state at the offsets the module reads. */
[StructLayout(LayoutKind.Explicit, Size = 544)]
public struct CRipperBase
{
    public enum RipperType { Shoutcast, Fingerprint }

    [FieldOffset(244)] public int m_nTimerId;
    [FieldOffset(252)] public int m_pServerInfo;
    [FieldOffset(256)] public uint m_nRipMode;
    [FieldOffset(272)] public int m_nRequestNumber;
    [FieldOffset(276)] public int m_nTracks;
    [FieldOffset(280)] public RipperType m_type;
    [FieldOffset(284)] public int m_pThreadContext;
    [FieldOffset(352)] public int m_bFound;
    [FieldOffset(528)] public sbyte m_bInTrack;
    [FieldOffset(532)] public int m_nTracksBegun;
    [FieldOffset(536)] public int m_nTracksEnded;
}

/** CRippingThread: thread id at +48, the ripper at +72, the ripping settings from +652. */
[StructLayout(LayoutKind.Sequential, Size = 680)]
public struct CRippingThread { }

[StructLayout(LayoutKind.Sequential, Size = 680)]
public struct CRippingThread2 { }

/** CRippingThreadContextImpl: gcroot<RippingContextConfig^> at +4, gcroot<IRadioBussinessLogic^> at +8. */
[StructLayout(LayoutKind.Sequential, Size = 12)]
public struct CRippingThreadContextImpl { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct IRippingThreadContext { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct ITormeraManager { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct IJobSectionManager { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct AutoRipJobLimitListener { }

public enum eServerStopCode { UserRequest, ConnectionLost }

/** CServerInfo: the stream UID, the recording job comment and the stream type. */
[StructLayout(LayoutKind.Explicit, Size = 12)]
public struct CServerInfo
{
    [FieldOffset(0)] public ATL.CString m_strUID;
    [FieldOffset(4)] public ATL.CString m_strRecordingJobComment;
    [FieldOffset(8)] public CSHServerInfo.StreamType m_streamType;
}

public struct CSHServerInfo
{
    public enum StreamType { STREAM_SHOUTCAST, STREAM_NS_BROADCAST_TP }
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct CRippingMP3Stream { }

/** CRTMP3Stream: the last track's two quality counts at +0 and +4. */
[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct CRTMP3Stream { public uint m_nQuality1, m_nQuality2; }

/** CCutTrack: song id at +80, artist at +112, title at +116. */
[StructLayout(LayoutKind.Sequential, Size = 128)]
public struct CCutTrack { }

/** CCutTrackDataInfo: mirror list head at +4, count at +12, state at +32, next mirror position at +60. */
[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct CCutTrackDataInfo { }

/** The ripping settings the engine reads. */
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CAutoRipConfig
{
    public int m_bStopIfTrackIsTooLong;
    public uint m_nStopIfTrackIsLongerThan;
    public int m_bStopIfStationIsFarEast;
    public fixed int m_threadSettings[6];
}

/** CRipPage: window at +32, config listener at +168, pause flag at +180, data model at +188, volume at +200, decoder at +204. */
[StructLayout(LayoutKind.Explicit, Size = 224)]
public unsafe struct CRipPage
{
    [FieldOffset(32)] public HWND__* hWnd;
    [FieldOffset(176)] public int m_hConfigSection;
    [FieldOffset(180)] public bool m_bPause;
    [FieldOffset(204)] public CDecoderManager m_decoder;
}

/** The decoder: what it was last told. */
[StructLayout(LayoutKind.Sequential)]
public struct CDecoderManager
{
    public int m_nVolume;
    public int m_bPaused;
    public int m_nBuffersPlayed;
    public int m_bStopped;
}

/** CDlgStation: combo at +168, list at +336, name +464, hint +468, bitrate +472, URL +476, OK allowed +480. */
[StructLayout(LayoutKind.Sequential, Size = 484)]
public struct CDlgStation { }

/** CShoutcastItem: name at 0, bitrate at +4. */
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CShoutcastItem { }

/** CMusicFinderTab: gcroot of its business logic at +8, last search text +12, its type +16, its flag +20. */
[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct CMusicFinderTab { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CRadioPlaylistImpl { }

[StructLayout(LayoutKind.Sequential, Size = 200)]
public struct CRipperDllApp { }

[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct CXMLExpImpProperties { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct IRSConfigListener { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct RSConfig { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct CTranslatableStrings { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct IAudioCore { }

[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct IASFNotifier { }

/** MP3_BUFFER: its data block. */
[StructLayout(LayoutKind.Sequential, Size = 40)]
public struct MP3_BUFFER
{
    public int m_pData;
}

/** The XML value converter. */
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct XmlValueConverter { }

// GCHandle holders (gcroot<T>): one 4-byte slot.
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RadioBussinessLogicRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RippingContextConfigRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct ManagedRadioBussinessLogicRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct WishesBussinessLogicRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct RadioDataModelRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct IntPtrRoot { }

/** CMap<CString, ...>: count at +12, free list at +16; an association's next at +8. */
[StructLayout(LayoutKind.Explicit, Size = 28)]
public unsafe struct hg
{
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct CAssoc { [FieldOffset(8)] public CAssoc* pNext; }

    [FieldOffset(4)] public int m_pHashTable;
    [FieldOffset(12)] public int m_nCount;
    [FieldOffset(16)] public CAssoc* m_pFreeList;
}

[StructLayout(LayoutKind.Explicit, Size = 28)]
public unsafe struct hh
{
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct CAssoc { [FieldOffset(8)] public CAssoc* pNext; }

    [FieldOffset(4)] public int m_pHashTable;
    [FieldOffset(12)] public int m_nCount;
    [FieldOffset(16)] public CAssoc* m_pFreeList;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
public struct gz
{
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public struct CAssoc { }
}

/** Track position: sequence text, byte and time counters, frame and flags. */
[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct BroadcastTrackPosition
{
    [FieldOffset(0)] public ATL.CString CharacteristicSequence;
    [FieldOffset(8)] public long Bytes;
    [FieldOffset(16)] public long ApproximateBytes;
    [FieldOffset(24)] public long Milliseconds;
    [FieldOffset(32)] public long Samples;
    [FieldOffset(40)] public int Frame;
    [FieldOffset(44)] public uint dwFlags;
}

[StructLayout(LayoutKind.Explicit, Size = 12)]
public struct BroadcastTrackTags
{
    [FieldOffset(0)] public ATL.CString Artist;
    [FieldOffset(4)] public ATL.CString Title;
}

/** The base of every track event: five strings, the tags at +20, the position at +32. */
[StructLayout(LayoutKind.Explicit, Size = 80)]
public struct BroadcastTrackEvent_Base
{
    [FieldOffset(0)] public ATL.CString StreamId;
    [FieldOffset(4)] public ATL.CString SongId;
    [FieldOffset(8)] public ATL.CString Quality;
    [FieldOffset(12)] public ATL.CString MedialoadItemId;
    [FieldOffset(16)] public ATL.CString MedialoadItemWishlistUid;
    [FieldOffset(20)] public BroadcastTrackTags Tags;
    [FieldOffset(32)] public BroadcastTrackPosition Position;
}

[StructLayout(LayoutKind.Explicit, Size = 96)]
public struct BroadcastTrackEndEvent
{
    [FieldOffset(0)] public BroadcastTrackEvent_Base Base;
    [FieldOffset(80)] public float VolumeChange;
    [FieldOffset(84)] public float PeakLevel;
    [FieldOffset(88)] public float AverageRMSLevel;
    [FieldOffset(92)] public bool silenceDetection;
    [FieldOffset(93)] public bool fingerprintCutting;
    [FieldOffset(94)] public short status;
}

[StructLayout(LayoutKind.Sequential, Size = 92)]
public struct BroadcastTrackBeginEvent { }

[StructLayout(LayoutKind.Sequential, Size = 108)]
public struct BroadcastTrackBegin_Fingerprint_Event { }

[StructLayout(LayoutKind.Sequential, Size = 104)]
public struct BroadcastTrackEnd_Fingerprint_Event { }

[StructLayout(LayoutKind.Sequential, Size = 92)]
public struct BroadcastTrackBegin_Shoutcast_Event { }

[StructLayout(LayoutKind.Sequential, Size = 96)]
public struct BroadcastTrackEnd_Shoutcast_Event { }

/** An event pointer kept with its position in the stream. */
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct Local_BroadcastTrackBeginEvent { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct Local_BroadcastTrackEndEvent { }

/** A ripped file's properties. */
[StructLayout(LayoutKind.Explicit, Size = 208)]
public struct AutoRipFileProperties
{
    public enum EncodeType { Mp3, Aac, Wma }

    [FieldOffset(0)] public ATL.CString autoRipId;
    [FieldOffset(4)] public ATL.CString performer;
    [FieldOffset(8)] public ATL.CString title;
    [FieldOffset(12)] public ATL.CString filePath;
    [FieldOffset(16)] public ATL.CString songUID;
    [FieldOffset(20)] public ATL.CString trackOccurenceUID;
    [FieldOffset(24)] public long actualStartTime;
    [FieldOffset(32)] public long fileLen;
    [FieldOffset(40)] public bool hasRealignment;
}

public struct IEncoder
{
    public enum ECustomFormat { Mp3, Aac, Unknown }
}

namespace Fingerprint
{
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    public struct FingerprintCutInformation { }
}

namespace ConverterDefs
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct ConverterFileProperties { }
}

namespace AudioCutterCore
{
    /** Stream type at 0, station name +8, bitrate +16, id +24, name +28, category +32, cover +36, year +40, source +44. */
    [StructLayout(LayoutKind.Sequential, Size = 48)]
    public struct ACStreamParams { }
}

namespace CriticalOperations
{
    public enum EType { Ripping, Converting }
}
