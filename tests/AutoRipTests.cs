/*
 * xUnit tests that drive the singleton AutoRip component through a TormeraInterfaces host. They
 * then check, through the native structures that RipperEngine records, that each request and each
 * native event reaches the managed business logic. Each test first gets init on a fresh host in
 * the constructor and ends with close in Dispose. A test that calls close itself must call init
 * again before it returns. Tests start a job by stream id and then reach the newest ripper and its
 * thread context. They check frees by comparing NativeHeap.Live before and after.
 */
using System;
using System.Linq;
using AutoRip;
using ManagedInterfaces;
using TormeraComponents;
using Xunit;

public unsafe class AutoRipTests : IDisposable
{
    readonly TormeraInterfaces m_host = new TormeraInterfaces();
    /// <summary>
    /// Instance() returns the same object every time, as the first test asserts. So all tests share
    /// one component, and only the init/close pair keeps them apart.
    /// </summary>
    readonly AutoRipTormeraComponent m_component = AutoRipTormeraComponent.Instance();

    RadioBusinessLogicHost Logic { get { return m_host.BussinessLogic; } }

    IManagedRadioBussinessLogic Managed { get { return Logic.ManagedRadioBussinessLogic; } }

    /// <summary>
    /// This is the most recently created ripper. Last() throws when RipperEngine.Rippers is empty,
    /// so use it only after StartJob.
    /// </summary>
    static CRipperBase* LastRipper { get { return (CRipperBase*)RipperEngine.Rippers.Last(); } }

    /// <summary>
    /// m_pThreadContext holds the context address as a 32-bit int, so it is widened through nint
    /// before the cast.
    /// </summary>
    static CRippingThreadContextImpl* Context { get { return (CRippingThreadContextImpl*)(nint)LastRipper->m_pThreadContext; } }

    public AutoRipTests()
    {
        m_component.init(m_host);
    }

    public void Dispose()
    {
        m_component.close();
    }

    [Fact]
    public void StartWiresTheComponentToTheHostAndTheEngine()
    {
        var collector = new InterfacesCollector();
        // The four-byte block only serves as a distinct non-null address that can be compared
        // after setAudioCore.
        IntPtr audioCore = (IntPtr)Native.Block(4u);
        m_component.setAudioCore(audioCore);
        m_component.getInterfaces(collector);

        Assert.Same(m_component, AutoRipTormeraComponent.Instance());
        Assert.Same(Logic, m_component.GetBussinessLogic());
        Assert.IsType<RadioBussinessLogic>(Managed);
        Assert.Same(m_component, collector.AutoRipper4TrackCutRealignmentManager);
        Assert.Equal(audioCore, (IntPtr)RipperEngine.AudioCore);
        Assert.Equal((int)Tormera.Common.RS_TormeraLanguage.RS_Language_English, ((TormeraSettings)m_host.Settings).Language);
        Assert.Equal(m_host.Settings.getTranslatableStrings(), (IntPtr)RipperEngine.TranslatableStrings);
        // Filling the configuration panel leaves this entry in the engine log, and that shows that
        // init set up the UI configuration.
        Assert.Contains("CUIConfig2_FillPanelConfig", RipperEngine.Log);
        Assert.IsType<AutoRipUI.RipperDlgWrapper>(Managed.getRipperDlgWrapper());
    }

    [Fact]
    public void CloseStopsRippingAndFreesTheContextHandles()
    {
        // A running job gives close something to stop and a thread context whose handles it must
        // clear.
        Logic.StartJob("s1", "manual");
        var context = Context;
        m_component.close();
        Assert.False(Logic["s1"].Running);
        // The context's handle fields sit at +4 and +8; after close both must read 0.
        Assert.Equal(0, *(int*)((nint)context + 8));
        Assert.Equal(0, *(int*)((nint)context + 4));
        Assert.Equal(0, CommonTormeraComponent.componentsCount);
        // This init is needed because Dispose calls close again and needs a component that is
        // initialised.
        m_component.init(m_host);
    }

    [Theory]
    [InlineData("manual", 4, 64, eRecordRipType.Manual, true, false)]
    [InlineData("continuous", 4, 32, eRecordRipType.Manual, true, false)]
    [InlineData("automatic", 1, 64, eRecordRipType.Automatic, true, false)]
    [InlineData("play-only", 4, 128, eRecordRipType.None, false, true)]
    public void EachModeStartsARipperThatReportsToTheBusinessLogic(string mode, int hi, int flags, eRecordRipType type, bool recording, bool playing)
    {
        IRippingWrapper job = Logic.StartJob("s1", mode);
        var state = Logic["s1"];
        Assert.Equal("s1", job.StreamUID);
        Assert.True(state.Running);
        Assert.Equal(type, state.RecordType);
        Assert.Equal(recording, state.Recording);
        Assert.Equal(playing, state.Playing);
        // The rip mode packs the mode's high part into the upper 16 bits and the flags into the
        // lower 16. For "manual" that is (4 << 16) | 64 = 262208. For "automatic" it is (1 << 16)
        // | 64 = 65600.
        Assert.Equal(((uint)hi << 16) | (uint)flags, LastRipper->m_nRipMode);
        Assert.Equal("s1", Native.Text((void*)(nint)LastRipper->m_pServerInfo));

        job.ResetRequestNumber();
        Assert.Equal(0, LastRipper->m_nRequestNumber);

        // Disposing the job must free exactly two native blocks.
        int live = NativeHeap.Live;
        ((IDisposable)job).Dispose();
        Assert.Equal(live - 2, NativeHeap.Live);
    }

    [Fact]
    public void RecordStateFollowsTheHighPartOfTheRipMode()
    {
        Logic.StartJob("s1", "manual");
        var uid = Native.Str("s1");
        (ushort hi, eRecordRipType type)[] cases = { (1, eRecordRipType.Automatic), (2, eRecordRipType.WishHunting), (4, eRecordRipType.Manual), (8, eRecordRipType.Manual), (16, eRecordRipType.None) };
        foreach (var c in cases)
        {
            // The report goes straight through the native context function, and the record type is
            // recomputed from the rip mode's high 16 bits on each call.
            Module1.RippingThreadContext_ReportRecordState(Context, uid, RipperExpFn.MakeRipMode(c.hi, 64), true);
            Assert.Equal(c.type, Logic["s1"].RecordType);
        }
    }

    [Fact]
    public void StopCommandsStopTheJobs()
    {
        Logic.StartJob("a", "automatic");
        Logic.StartJob("m", "manual");
        // One StopCurrentJob empties both the automatic and the manual job lists here.
        Managed.StopCurrentJob();
        Assert.Empty(Logic.AutomaticJobs);
        Assert.Empty(Logic.ManualJobs);

        // "m" is started again so that StopAllRipping has a running job. The earlier states stay
        // readable through Logic after their jobs stop.
        Logic.StartJob("m", "manual");
        Managed.StopAllRipping();
        Assert.Empty(Logic.ManualJobs);
        Assert.False(Logic["a"].Running);
        Assert.False(Logic["m"].Running);
        // A stop that the user asked for records UserRequest as the stop code. StopAllRipping also
        // removes every ripper from the engine.
        Assert.Equal((int)eServerStopCode.UserRequest, Logic["m"].StopCode);
        Assert.Empty(RipperEngine.Rippers);

        Managed.StopStreamWishHunting("w");
        Assert.Equal(new[] { "w" }, Logic.WishHuntingStopped);
    }

    [Fact]
    public void LicenceChangeStopsRippingOnlyWhenAutoRipIsNotAllowed()
    {
        Logic.StartJob("s1", "manual");
        // With AutoRip allowed, a licence change leaves the job running and only refreshes the
        // ripping limits once.
        m_host.FeaturesValidator.AllowForTest(EnumTormeraFeatures.AutoRip);
        Managed.OnLicenseChanged();
        Assert.True(Logic["s1"].Running);
        Assert.Equal(1, Logic.RippingLimitsUpdates);

        // This host never gets the AutoRip allowance. The shared component is closed and bound to
        // it, so the licence change now stops "s2" as well as updating the limits. The
        // constructor's host is left closed, and Dispose closes the new one.
        var notAllowed = new TormeraInterfaces();
        m_component.close();
        m_component.init(notAllowed);
        notAllowed.BussinessLogic.StartJob("s2", "automatic");
        notAllowed.BussinessLogic.ManagedRadioBussinessLogic.OnLicenseChanged();
        Assert.False(notAllowed.BussinessLogic["s2"].Running);
        Assert.Empty(notAllowed.BussinessLogic.AutomaticJobs);
        Assert.Equal(1, notAllowed.BussinessLogic.RippingLimitsUpdates);
    }

    [Fact]
    public void PlayPauseAndMp3BuffersReachTheRipPage()
    {
        CRipPage* page = RipperEngine.RipPage;
        // Pausing must set both the page's own flag and its decoder's paused flag.
        Managed.OnPlayPause(true);
        Assert.True(page->m_bPause);
        Assert.Equal(1, page->m_decoder.m_bPaused);

        // A 40-byte MP3_BUFFER is posted to the rip page's window, with the buffer address as
        // wParam.
        var buffer = (MP3_BUFFER*)Native.Block(40u);
        Managed.PlayMp3Buffer((IntPtr)buffer);
        tagMSG posted = Win32.Posted.Last();
        Assert.Equal(RipperExpFn.PlayMp3BufferMessage, posted.message);
        Assert.Equal((nuint)buffer, posted.wParam);
        Assert.True(page->hWnd == posted.hwnd);

        // Without a window nothing can be posted. The buffer and its data block are then freed
        // instead, which is the two blocks checked below.
        page->hWnd = null;
        buffer->m_pData = (int)Native.Block(100u);
        int live = NativeHeap.Live;
        Managed.PlayMp3Buffer((IntPtr)buffer);
        Assert.Equal(live - 2, NativeHeap.Live);
    }

    [Fact]
    public void CutStatisticsAndCriticalOperationsAndStations()
    {
        Managed.UploadCutStatistics();
        // Uploading must first collect and then upload, so the last two log entries appear in that
        // order.
        Assert.Equal(new[] { "CutStatistics_Collect", "CutStatistics_Upload" }, RipperEngine.Log.Skip(RipperEngine.Log.Count - 2));

        // Between InitCO and EndCO a critical operation counts as active.
        Managed.InitCO();
        Assert.True(Managed.IsCOInit());
        Assert.True(Managed.IsCriticalOperationActive());
        Managed.EndCO();
        Assert.False(Managed.IsCOInit());

        var station = new ManualAddedStation { Name = "Radio" };
        Managed.AddManualStationLocaly(station);
        Assert.Same(station, Logic.FavoriteStations.Single());
    }

    [Fact]
    public void RippingContextDeliversEachEventToTheBusinessLogic()
    {
        Logic.StartJob("s1", "manual");
        var ctx = Context;
        var uid = Native.Str("s1");
        var s = Logic["s1"];

        Module1.RippingThreadContext_AddFailedServer(ctx, uid);
        Module1.RippingThreadContext_UpdateRipModeChanged(ctx, uid, true, true, false);
        Module1.RippingThreadContext_UpdateServerStatus(ctx, uid, 7);
        Module1.RippingThreadContext_UpdateJustStartedState(ctx, uid, true);
        // The value 4000000000 is above int.MaxValue, so it only comes back intact if the count
        // stays unsigned on its way into the long Bytes.
        Module1.RippingThreadContext_UpdateDownloadedBytes(ctx, uid, 4000000000u);
        var buffer = Native.Block(40u);
        Module1.RippingThreadContext_PlayMp3Buffer(ctx, (MP3_BUFFER*)buffer);
        Assert.Equal((nuint)buffer, Win32.Posted.Last().wParam);
        // A single state object collects every flag that the earlier calls set; the posted MP3
        // buffer went out as wParam like the page's own.
        Assert.True(s.Failed && s.Recording && s.Continuous && !s.Playing && s.JustStarted);
        Assert.Equal(7, s.Status);
        Assert.Equal(4000000000L, s.Bytes);

        var track = (CCutTrack*)Native.Block(128u);
        // The test places the native CCutTrack's song id at +80, its artist at +112 and its title
        // at +116.
        Module1.CString_Assign((ATL.CString*)((byte*)track + 80), Native.Str("song"));
        Module1.CString_Assign((ATL.CString*)((byte*)track + 112), Native.Str("Artist"));
        Module1.CString_Assign((ATL.CString*)((byte*)track + 116), Native.Str("Title"));
        Module1.RippingThreadContext_UpdateTrackName(ctx, uid, track, true, false);
        Assert.Equal(("Artist", "Title", "song", true, false), (s.Track.artist, s.Track.title, s.Track.songId, s.Track.isStarting, s.Track.isContinous));

        var pos = (BroadcastTrackPosition*)Native.Block(48u);
        Module1.CString_Assign(&pos->CharacteristicSequence, Native.Str("seq"));
        // The native position fields map onto differently named managed ones. Bytes becomes
        // sequenceOffset, ApproximateBytes becomes bytecount, Milliseconds becomes bytecountLocal,
        // Samples becomes time, Frame becomes pollutedPart and dwFlags becomes pollutedPartMs, as
        // the assertion after the events shows.
        pos->Bytes = 1; pos->ApproximateBytes = 2; pos->Milliseconds = 3; pos->Samples = 4; pos->Frame = 5; pos->dwFlags = 6;
        Module1.RippingThreadContext_ReportBroadcastStreamConnectionSucceeded(ctx, uid, Native.Str("http://m"), Native.Str("icy"), 99ul, true, 3);
        Module1.RippingThreadContext_ReportBroadcastStreamConnectionEnded(ctx, uid, Native.Str("eof"), Native.Str("http://m"), 3);
        Module1.RippingThreadContext_ReportBroadcastStreamConnectionFailed(ctx, uid, Native.Str("http://m"), Native.Str("404"), 4);
        Module1.RippingThreadContext_ReportBroadcastTagChanged(ctx, uid, Native.Str("A - T"), pos, 4);
        Module1.RippingThreadContext_ReportBroadcastTrackCutBegin(ctx, uid, Native.Str("song"), pos, Native.Str("good"), 30, 4);
        Module1.RippingThreadContext_ReportBroadcastTrackCutEnd(ctx, uid, Native.Str("song"), pos, Native.Str("good"), 15, 4);
        Module1.RippingThreadContext_ReportCutEndFailed(ctx, uid, Native.Str("song"), Native.Str("item"), Native.Str("wish"));
        // Each event is logged as its name followed by its arguments in call order, so the list
        // also checks the order of delivery.
        Assert.Equal(new[] { "connected http://m icy 99 3 True", "ended eof http://m 3", "failed http://m 404 4", "tag A - T 4",
            "cut begin song good 30 4", "cut end song good 15 4", "cut end failed song item wish" }, s.Events);
        Assert.Equal(("seq", 1L, 2L, 3L, 4L, 5, 6), (s.Position.characteristicSequence, s.Position.sequenceOffset, s.Position.bytecount,
            s.Position.bytecountLocal, s.Position.time, s.Position.pollutedPart, s.Position.pollutedPartMs));

        // The test lays out ACStreamParams with the stream type at 0, the station name at +8, the
        // bitrate at +16 and the Tormera id at +24.
        var param = Native.Block(48u);
        *(int*)param = (int)ContinuousTrackEndInfo.StreamType.Broadcast;
        *(int*)(param + 16) = 128;
        Module1.CString_Assign((ATL.CString*)(param + 8), Native.Str("Station"));
        Module1.CString_Assign((ATL.CString*)(param + 24), Native.Str("T1"));
        Module1.RippingThreadContext_OnContinousRippingEnd(ctx, (AudioCutterCore.ACStreamParams*)param, uid, Native.Str("/tmp/f.mp3"), 10L, 20L);
        var end = s.ContinuousEnd;
        // Nothing sets a year, so the end info must carry an empty string.
        Assert.Equal(("T1", 128, "Station", "/tmp/f.mp3", 10L, 20L, ContinuousTrackEndInfo.StreamType.Broadcast, ""),
            (end.tormeraID, end.bitrate, end.stationName, end.filePath, end.startTime, end.endTime, end.streamType, end.year));
    }

    [Fact]
    public void RippingContextReadsTheRippingConfig()
    {
        Logic.StartJob("s1", "manual");
        // The context reads these settings from the engine's shared config on every call, so
        // setting them after the job has started still takes effect.
        RipperEngine.Config->m_bStopIfTrackIsTooLong = 1;
        RipperEngine.Config->m_nStopIfTrackIsLongerThan = 900;
        RipperEngine.Config->m_bStopIfStationIsFarEast = 0;
        Assert.True(Module1.RippingThreadContext_StopIfTrackIsTooLong(Context));
        Assert.Equal(900, Module1.RippingThreadContext_StopIfTrackIsLongerThan(Context));
        Assert.False(Module1.RippingThreadContext_StopIfStationIsFarEast(Context));
    }
}
