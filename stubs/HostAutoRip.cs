// Stand-in for the host's AutoRip and Wishlist assemblies: the interfaces and data classes the components use, the
// AutoRip business logic the host hands in (it keeps, per stream UID, what the module reports and stops its jobs when
// told to), the radio data model and the wishes-tab business logic.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AutoRip
{
    public enum eRecordRipType { None, Manual, Automatic, WishHunting }

    public enum EnumRippingButtonState { Stop, Start }

    public interface IRadioDataModel
    {
        EnumRippingButtonState RippingButtonState { get; set; }
    }

    public class RadioDataModel : IRadioDataModel
    {
        public EnumRippingButtonState RippingButtonState { get; set; } = EnumRippingButtonState.Stop;
    }

    public interface IRTStreamItem
    {
        string StreamUID { get; }
    }

    public interface IRTRippingItem
    {
        IRTStreamItem StreamItem { get; }
    }

    public class RTStreamItem : IRTStreamItem, IRTRippingItem
    {
        public RTStreamItem(string streamUID) { StreamUID = streamUID; }

        public string StreamUID { get; }

        public IRTStreamItem StreamItem { get { return this; } }
    }

    public interface IRippingWrapper
    {
        void StartManual(bool continuous);
        void StartAutomatic();
        void StartPlayOnly();
        string StreamUID { get; }
        void ResetRequestNumber();
    }

    public interface IRipManagerWrapper
    {
        IRippingWrapper CreateRippingWrapper(IRTRippingItem itm);
    }

    public interface IManagedRadioBussinessLogic
    {
        void StopAllRipping();
        void StopCurrentJob();
        void OnLicenseChanged();
        ManagedInterfaces.IUnmanagedDialogWrapper getRipperDlgWrapper();
        void StopStreamWishHunting(string streamUID);
        void OnPlayPause(bool bPause);
        void PlayMp3Buffer(IntPtr mp3Buffer);
        void UploadCutStatistics();
        void InitCO();
        void EndCO();
        bool IsCOInit();
        bool IsCriticalOperationActive();
        void AddManualStationLocaly(ManualAddedStation st);
        void OnTormeraIsClosing();
    }

    public class ManualAddedStation
    {
        public string Name;
    }

    public class TrackName
    {
        public bool isStarting;
        public string artist;
        public string title;
        public string songId;
        public bool isContinous;
    }

    public class Broadcast_TrackPosition
    {
        public string characteristicSequence;
        public long sequenceOffset;
        public long bytecount;
        public long bytecountLocal;
        public long time;
        public int pollutedPart;
        public int pollutedPartMs;
    }

    public class ContinuousTrackEndInfo
    {
        public enum StreamType { Shoutcast, Broadcast }

        public string tormeraID, category, cover, filePath, name, source, stationName, streamuid, year;
        public int bitrate;
        public long startTime, endTime;
        public StreamType streamType;
    }

    /** A track end as the managed cutter reports it. */
    public class ManagedTrackEndBase_Event
    {
        public string streamId, songId, quality, medialoadItemId, medialoadItemWishlistUid, artist, title;
        public Broadcast_TrackPosition position = new Broadcast_TrackPosition();
        public string status;
        public bool silenceDetection;
        public bool fingerprintCutting;
    }

    public class HistoryTrack
    {
        public string StreamUID { get; set; }
        public string Artist { get; set; }
        public string Title { get; set; }
        public string FilePath { get; set; }
        public bool PlayOnly { get; set; }
        public long StartTime { get; set; }
        public string SongUID { get; set; }
        public long Length { get; set; }
        public bool IstrackFromContinuousRipping { get; set; }
        public string TrackOccurrenceUID { get; set; }
        public bool HasRealignment { get; set; }
        public bool IsSavable { get; set; }

        public virtual void Dispose() { }

        public virtual void UpdateAutoRipFileDataFromPPQ(TormeraItems.RippedFileData f) { }
    }

    public interface IRadioBussinessLogic
    {
        IManagedRadioBussinessLogic ManagedRadioBussinessLogic { get; set; }
        IRipManagerWrapper RipManager { get; set; }
        bool CriticalOperationState { get; set; }
        bool IsCriticalOperationActive();
        void StopAllRipping();
        void StopAutomatic();
        void StopManual();
        void UpdateRippingLimits();
        void StopStreamWishHunting(string streamUID);
        void AddManualFavoriteStation(ManualAddedStation st);
        void OnRipperStopped(string streamUID, int stopCode);
        void OnRipperStarted(string streamUID);
        void AddFailedServer(string streamUID);
        void OnContinousRippingEnd(ContinuousTrackEndInfo info);
        void UpdateRipModeChanged(string streamUID, bool isRecording, bool isContinous, bool isPlaying);
        void UpdateTrackName(string streamUID, TrackName name);
        void UpdateServerStatus(string streamUID, int status);
        void UpdateJustStartedState(string streamUID, bool justStarted);
        void UpdateDownloadedBytes(string streamUID, long bytes);
        void ReportRecordState(string streamUID, eRecordRipType type, bool start);
        void ReportPlayState(string streamUID, bool start);
        void ReportBroadcastStreamConnectionSucceeded(string streamUID, string mirrorUrl, string icyHeader, long timeStamp, int requestNumber, bool isWishHunting);
        void ReportBroadcastStreamConnectionEnded(string streamUID, string reason, string mirrorUrl, int requestNumber);
        void ReportBroadcastStreamConnectionFailed(string streamUID, string mirrorUrl, string httpStatus, int requestNumber);
        void ReportBroadcastTagChanged(string streamUID, string tag, Broadcast_TrackPosition pos, int requestNumber);
        void ReportBroadcastTrackCutBegin(string streamUID, string songId, Broadcast_TrackPosition pos, string quality, int silenceQualityThresholdLevel, int requestNumber);
        void ReportBroadcastTrackCutEnd(string streamUID, string songId, Broadcast_TrackPosition pos, string quality, int silenceQualityThresholdLevel, int requestNumber);
        void ReportCutEndFailed(string streamUID, string songId, string medialoadItemId, string medialoadItemWishlistUid);
    }

    /** What the business logic knows of one stream. */
    public class StreamState
    {
        public bool Running, Failed, JustStarted, Recording, Playing, Continuous;
        public int StopCode = -1, Status;
        public long Bytes;
        public eRecordRipType RecordType;
        public TrackName Track;
        public ContinuousTrackEndInfo ContinuousEnd;
        public Broadcast_TrackPosition Position;
        public readonly List<string> Events = new List<string>();
    }

    /** The host's AutoRip business logic. */
    public class RadioBusinessLogicHost : IRadioBussinessLogic
    {
        public readonly Dictionary<string, StreamState> Streams = new Dictionary<string, StreamState>();
        public readonly Dictionary<string, IRippingWrapper> AutomaticJobs = new Dictionary<string, IRippingWrapper>();
        public readonly Dictionary<string, IRippingWrapper> ManualJobs = new Dictionary<string, IRippingWrapper>();
        public readonly List<ManualAddedStation> FavoriteStations = new List<ManualAddedStation>();
        public readonly List<string> WishHuntingStopped = new List<string>();
        public int RippingLimitsUpdates;

        public IManagedRadioBussinessLogic ManagedRadioBussinessLogic { get; set; }
        public IRipManagerWrapper RipManager { get; set; }
        public bool CriticalOperationState { get; set; }

        public StreamState this[string streamUID]
        {
            get
            {
                if (!Streams.TryGetValue(streamUID, out var state))
                    Streams[streamUID] = state = new StreamState();
                return state;
            }
        }

        /** Starts a job on the stream in the mode: manual, continuous, automatic or play-only. */
        public IRippingWrapper StartJob(string streamUID, string mode)
        {
            IRippingWrapper job = RipManager.CreateRippingWrapper(new RTStreamItem(streamUID));
            switch (mode)
            {
                case "manual": job.StartManual(false); ManualJobs[streamUID] = job; break;
                case "continuous": job.StartManual(true); ManualJobs[streamUID] = job; break;
                case "automatic": job.StartAutomatic(); AutomaticJobs[streamUID] = job; break;
                case "play-only": job.StartPlayOnly(); ManualJobs[streamUID] = job; break;
                default: throw new ArgumentException("unknown mode " + mode);
            }
            return job;
        }

        public bool IsCriticalOperationActive() { return CriticalOperationState; }

        public void StopAllRipping() { StopAutomatic(); StopManual(); }

        public void StopAutomatic() { AutomaticJobs.Clear(); }

        public void StopManual() { ManualJobs.Clear(); }

        public void UpdateRippingLimits() { RippingLimitsUpdates++; }

        public void StopStreamWishHunting(string streamUID) { WishHuntingStopped.Add(streamUID); }

        public void AddManualFavoriteStation(ManualAddedStation st) { FavoriteStations.Add(st); }

        public void OnRipperStopped(string streamUID, int stopCode)
        {
            var s = this[streamUID];
            s.Running = s.Recording = s.Playing = false;
            s.StopCode = stopCode;
        }

        public void OnRipperStarted(string streamUID) { this[streamUID].Running = true; this[streamUID].StopCode = -1; }

        public void AddFailedServer(string streamUID) { this[streamUID].Failed = true; }

        public void OnContinousRippingEnd(ContinuousTrackEndInfo info) { this[info.streamuid].ContinuousEnd = info; }

        public void UpdateRipModeChanged(string streamUID, bool isRecording, bool isContinous, bool isPlaying)
        {
            var s = this[streamUID];
            s.Recording = isRecording;
            s.Continuous = isContinous;
            s.Playing = isPlaying;
        }

        public void UpdateTrackName(string streamUID, TrackName name) { this[streamUID].Track = name; }

        public void UpdateServerStatus(string streamUID, int status) { this[streamUID].Status = status; }

        public void UpdateJustStartedState(string streamUID, bool justStarted) { this[streamUID].JustStarted = justStarted; }

        public void UpdateDownloadedBytes(string streamUID, long bytes) { this[streamUID].Bytes = bytes; }

        public void ReportRecordState(string streamUID, eRecordRipType type, bool start)
        {
            this[streamUID].RecordType = start ? type : eRecordRipType.None;
            this[streamUID].Recording = start;
        }

        public void ReportPlayState(string streamUID, bool start) { this[streamUID].Playing = start; }

        public void ReportBroadcastStreamConnectionSucceeded(string streamUID, string mirrorUrl, string icyHeader, long timeStamp, int requestNumber, bool isWishHunting)
        {
            this[streamUID].Events.Add($"connected {mirrorUrl} {icyHeader} {timeStamp} {requestNumber} {isWishHunting}");
        }

        public void ReportBroadcastStreamConnectionEnded(string streamUID, string reason, string mirrorUrl, int requestNumber)
        {
            this[streamUID].Events.Add($"ended {reason} {mirrorUrl} {requestNumber}");
        }

        public void ReportBroadcastStreamConnectionFailed(string streamUID, string mirrorUrl, string httpStatus, int requestNumber)
        {
            this[streamUID].Events.Add($"failed {mirrorUrl} {httpStatus} {requestNumber}");
        }

        public void ReportBroadcastTagChanged(string streamUID, string tag, Broadcast_TrackPosition pos, int requestNumber)
        {
            this[streamUID].Events.Add($"tag {tag} {requestNumber}");
            this[streamUID].Position = pos;
        }

        public void ReportBroadcastTrackCutBegin(string streamUID, string songId, Broadcast_TrackPosition pos, string quality, int silenceQualityThresholdLevel, int requestNumber)
        {
            this[streamUID].Events.Add($"cut begin {songId} {quality} {silenceQualityThresholdLevel} {requestNumber}");
            this[streamUID].Position = pos;
        }

        public void ReportBroadcastTrackCutEnd(string streamUID, string songId, Broadcast_TrackPosition pos, string quality, int silenceQualityThresholdLevel, int requestNumber)
        {
            this[streamUID].Events.Add($"cut end {songId} {quality} {silenceQualityThresholdLevel} {requestNumber}");
            this[streamUID].Position = pos;
        }

        public void ReportCutEndFailed(string streamUID, string songId, string medialoadItemId, string medialoadItemWishlistUid)
        {
            this[streamUID].Events.Add($"cut end failed {songId} {medialoadItemId} {medialoadItemWishlistUid}");
        }
    }
}

namespace Wishlist
{
    public interface IWishlistComponent { }

    public class AutoMusicTabBusinessLogic { }

    /** The host's wishes and search tab business logic. */
    public class WishesAndSearchBusinessLogicBase
    {
        public bool StartedUp { get; private set; }

        public Task startUpAsync()
        {
            return Task.Run(() => { StartedUp = true; });
        }
    }
}
