/*
 * Checks the native ripper helpers in Module1 against hand-built memory blocks, with fields set
 * either by struct members or by raw byte offsets. The tests cover the ripper's state getters,
 * timer, found flag and track counters, then the ripping thread's thread id, settings and posted
 * messages, the stream quality output, and the walk through a mirror list.
 */
using System.Linq;
using Xunit;

public unsafe class RipperTests
{
    [Fact]
    public void RipperStateHelpersReadAndKeepItsState()
    {
        var info = (CServerInfo*)Native.Block(12u);
        info->m_streamType = CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP;
        var ripper = (CRipperBase*)Native.Block(544u);
        ripper->m_pServerInfo = (int)info;
        ripper->m_type = CRipperBase.RipperType.Fingerprint;
        ripper->m_nRequestNumber = 4;
        Assert.True(Module1.Ripper_GetServerInfo(ripper) == info);
        // The stream type comes back as a uint, so the expected value is cast before the tuple
        // comparison.
        Assert.Equal(((uint)CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP, CRipperBase.RipperType.Fingerprint, 4), (Module1.Ripper_GetStreamType(ripper), Module1.Ripper_GetType(ripper), Module1.Ripper_GetRequestNumber(ripper)));

        Module1.Ripper_StartTimer(ripper);
        uint timerId = (uint)ripper->m_nTimerId;
        // The started timer is recorded under the id stored in m_nTimerId, with 5000 as its value.
        Assert.Equal(5000u, Win32.Timers[timerId]);
        Module1.Ripper_StopTimer(ripper);
        // Stopping the timer clears m_nTimerId to 0 and removes that id from the recorded timers.
        Assert.Equal((0, false), (ripper->m_nTimerId, Win32.Timers.ContainsKey(timerId)));

        Module1.Ripper_SetFound(ripper, 1);
        Assert.Equal(1, Module1.Ripper_GetFound(ripper));
        Module1.Ripper_OnTrackBeginShoutcast(ripper, null);
        Assert.Equal(0, Module1.Ripper_OnTrackBeginFingerprint(ripper, null));
        // The Shoutcast and fingerprint begin handlers each add to m_nTracksBegun, so the count
        // reaches 2 and m_bInTrack is 1.
        Assert.Equal((2, (sbyte)1), (ripper->m_nTracksBegun, ripper->m_bInTrack));
        Module1.Ripper_OnTrackEnd(ripper, null);
        // OnTrackEnd adds to m_nTracksEnded and clears m_bInTrack.
        Assert.Equal((1, (sbyte)0), (ripper->m_nTracksEnded, ripper->m_bInTrack));
    }

    [Fact]
    public void RippingThreadCountsTracksTakesSettingsAndPostsModeChanges()
    {
        // The thread pointer starts 72 bytes into the block. The thread id 42 sits 24 bytes before
        // it, and the ripper begins 72 bytes after it.
        byte* thread = Native.Block(1024u) + 72;
        *(uint*)(thread - 72 + 48) = 42u;
        var ripper = (CRipperBase*)(thread + 72);
        Module1.RippingThread_OnTrackBeginFingerprint((CRippingThread*)thread, null);
        Module1.RippingThread_OnTrackEndFingerprint((CRippingThread*)thread, null);
        // The thread's fingerprint handlers reach the ripper at thread+72, so its counters change.
        Assert.Equal((1, 1), (ripper->m_nTracksBegun, ripper->m_nTracksEnded));

        for (int i = 0; i < 6; i++)
            RipperEngine.Config->m_threadSettings[i] = 10 + i;
        Module1.RippingThread_ReadConfig((CRippingThread*)thread);
        // ReadConfig copies the six settings out of order. Indices 4, 3, 2, 5, 1, 0 land at
        // offsets 652 through 672, giving 14, 13, 12, 15, 11, 10.
        Assert.Equal(new[] { 14, 13, 12, 15, 11, 10 }, new[] { 652, 656, 660, 664, 668, 672 }.Select(o => *(int*)(thread + o)));

        Module1.RippingThread_PostRipModeChange((CRippingThread*)thread, 0x40020u);
        tagMSG msg = Win32.Posted.Last();
        // The message is posted to the thread id stored 24 bytes before the thread pointer, and
        // the raw argument is carried unchanged in wParam.
        Assert.Equal((42u, Module1.RipModeChangeMessage, (nuint)0x40020u), (msg.threadId, msg.message, msg.wParam));
        Assert.Equal(42u, Module1.RippingThread_GetThreadId((CRippingThread*)thread));
    }

    [Fact]
    public void BroadcastQualityTakesBothCountsOfTheStream()
    {
        var stream = (CRTMP3Stream*)Native.Block(64u);
        stream->m_nQuality1 = 7;
        stream->m_nQuality2 = 9;
        var type = CSHServerInfo.StreamType.STREAM_NS_BROADCAST_TP;
        uint ui1, ui2 = 0;
        ushort code;
        int level;
        // The thread argument is null and ui1 starts unset, so both outputs must come only from
        // the stream's two quality fields.
        Module1.RippingThread_GetStreamQuality(null, (CRippingMP3Stream*)stream, &type, &ui1, &ui2, &code, &level);
        // For this stream type, m_nQuality1 goes to ui1 and m_nQuality2 goes to ui2, with code 0
        // and level 15.
        Assert.Equal((7u, 9u, (ushort)0, 15), (ui1, ui2, code, level));
    }

    [Fact]
    public void CutTrackDataCyclesThroughItsMirrors()
    {
        // Each mirror node keeps its next-node pointer at offset 0 and its URL string at offset 8.
        // The list head is stored at offset 4 of the data block.
        byte* data = Native.Block(64u);
        byte* first = Native.Block(12u), second = Native.Block(12u);
        *(int*)first = (int)second;
        Module1.CString_Assign((ATL.CString*)(first + 8), Native.Str("http://m1"));
        Module1.CString_Assign((ATL.CString*)(second + 8), Native.Str("http://m2"));
        *(int*)(data + 4) = (int)first;
        var mirror = Native.Str("");
        var seen = Enumerable.Range(0, 3).Select(_ => Module1.CutTrackDataInfo_GetNextMirror((CCutTrackDataInfo*)data, mirror) ? Native.Text(mirror) : null).ToArray();
        // The third call returns m1 again, so the walk goes back to the head after the last node.
        Assert.Equal(new[] { "http://m1", "http://m2", "http://m1" }, seen);

        // A block with no list head yields false.
        Assert.False(Module1.CutTrackDataInfo_GetNextMirror((CCutTrackDataInfo*)Native.Block(64u), mirror));
        *(int*)(data + 12) = 2;
        *(int*)(data + 32) = 1;
        // HasMirrors and IsState1 are true once offsets 12 and 32 hold 2 and 1.
        Assert.True(Module1.CutTrackDataInfo_HasMirrors((CCutTrackDataInfo*)data) && Module1.CutTrackDataInfo_IsState1((CCutTrackDataInfo*)data));
    }
}
