/*
 * Drives the station dialog and the rip page through recorded window and MFC state. The station
 * dialog moves its data both ways and enables or disables its controls. The rip page passes
 * volume, mute, pause and stop to its decoder. Shutdown is checked for the order of its cleanup
 * steps and for the host state it leaves behind.
 */
using System.Linq;
using AutoRip;
using Xunit;

public unsafe class UiTests
{
    [Fact]
    public void StationDialogExchangesItsDataAndUpdatesItsControls()
    {
        var dlg = Native.Block(484u);
        var item = Native.Block(8u);
        Module1.CString_Assign((ATL.CString*)item, Native.Str("Jazz FM"));
        *(int*)(item + 4) = 128;
        Module1.DlgStation_SetStation((CDlgStation*)dlg, (CShoutcastItem*)item);
        // SetStation copies the item's text to dialog offset 464 and its number to offset 472.
        Assert.Equal(("Jazz FM", 128), (Native.Text(dlg + 464), *(int*)(dlg + 472)));

        var dx = (CDataExchange*)Native.Block(8u);
        dx->m_pDlgWnd = (CWnd*)dlg;
        Module1.DlgStation_DoDataExchange((CDlgStation*)dlg, dx);
        // When loading, the name fills control 5053 and the number is shown as text in control
        // 5054. Control 2094 is bound to the window member at dialog offset 168.
        Assert.Equal(("Jazz FM", "128"), (Mfc.ControlText[((nint)dlg, 5053)], Mfc.ControlText[((nint)dlg, 5054)]));
        Assert.Equal((nint)(dlg + 168), Mfc.Controls[((nint)dlg, 2094)]);
        Mfc.ControlText[((nint)dlg, 5048)] = "http://jazz";
        dx->m_bSaveAndValidate = 1;
        Module1.DlgStation_DoDataExchange((CDlgStation*)dlg, dx);
        // When saving, control 5048 is read into dialog offset 476.
        Assert.Equal("http://jazz", Native.Text(dlg + 476));

        nint combo = (nint)((CWnd*)(dlg + 168))->m_hWnd;
        var ok = (nint)Module1.CWnd_GetDlgItem((CWnd*)dlg, 1);
        // Message 327 sent to the combo returns -1, so no list row is treated as selected.
        Win32.Replies[(combo, 327u)] = -1;
        Module1.DlgStation_UpdateControls((CDlgStation*)dlg);
        // With no selection, the hint text is set and control id 1 is disabled.
        Assert.Equal(("Select a station from the list.", false), (Native.Text(dlg + 468), Mfc.Enabled[ok]));
        Win32.Replies[(combo, 327u)] = 0;
        *(int*)(dlg + 480) = 1;
        Module1.DlgStation_OnControlChanged((CDlgStation*)dlg);
        // A selection of 0 plus the flag at offset 480 clears the hint and enables control 1
        // again.
        Assert.Equal(("", true), (Native.Text(dlg + 468), Mfc.Enabled[ok]));
    }

    [Fact]
    public void RipPageDrivesItsDecoder()
    {
        CRipPage* page = RipperExpFn.CRipPage_Create(null);
        Module1.RipPage_SetVolume(page, 70);
        Module1.RipPage_SetMute(page, true);
        // Mute drops the decoder volume to 0. Unmuting restores the 70 set before it.
        Assert.Equal(0, page->m_decoder.m_nVolume);
        Module1.RipPage_SetMute(page, false);
        Assert.Equal(70, page->m_decoder.m_nVolume);

        Module1.RipPage_SetPause(page, true);
        int live = NativeHeap.Live;
        Module1.RipPage_OnPlayBuffer(page, (uint)Native.Block(40u), 0);
        // While paused, the buffer is not counted as played. The live heap count still equals the
        // value taken before the buffer was allocated, so the dropped buffer is not kept.
        Assert.Equal((1, 0, live), (page->m_decoder.m_bPaused, page->m_decoder.m_nBuffersPlayed, NativeHeap.Live));
        Module1.RipPage_SetPause(page, false);
        Module1.RipPage_OnPlayBuffer(page, (uint)Native.Block(40u), 0);
        Assert.Equal((0, 1), (page->m_decoder.m_bPaused, page->m_decoder.m_nBuffersPlayed));
        Module1.RipPage_StopDecoder(page);
        Assert.Equal(1, page->m_decoder.m_bStopped);
    }

    [Fact]
    public void RipPageShutdownStopsRippingAndResetsTheButton()
    {
        var host = new TormeraComponents.TormeraInterfaces();
        var component = AutoRipTormeraComponent.Instance();
        component.init(host);
        host.BussinessLogic.StartJob("s1", "manual");
        CRipPage* page = RipperEngine.RipPage;
        // The config section handle 5 shows up as the argument of CloseConfigSection in the log.
        page->m_hConfigSection = 5;
        int count = RipperEngine.Log.Count;
        Module1.RipPage_Shutdown(page);
        component.close();
        Assert.Equal(EnumRippingButtonState.Start, host.DataModel.RippingButtonState);
        Assert.False(host.BussinessLogic["s1"].Running);
        // Shutdown first kills timers, then removes the three config listeners, closes the
        // section, destroys the page and releases the playlist, in that order. It also sets the
        // ripping button back to Start and stops the running job.
        Assert.Equal(new[] { "KillTimers", "RemoveConfigListener history", "RemoveConfigListener spy", "RemoveConfigListener panel",
            "CloseConfigSection 5", "CPropertyPage::OnDestroy", "ReleaseRadioPlaylist" }, RipperEngine.Log.Skip(count));
    }
}
