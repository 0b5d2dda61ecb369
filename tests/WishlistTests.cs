/*
 * Starts the wishlist component through the host lifecycle: init, setAudioCore, getInterfaces,
 * then startUp. It checks what reaches the native engine and what close clears. It also checks
 * that reverting the music finder tab reruns its last search, picking the search by a stored type.
 */
using System;
using ManagedInterfaces;
using TormeraComponents;
using Xunit;

public unsafe class WishlistTests
{
    [Fact]
    public void StartsThroughTheHostAndReachesItsBusinessLogicFromTheNativeTab()
    {
        var host = new TormeraInterfaces();
        var component = new Wishlist.WishlistTormeraComponent();
        var collector = new InterfacesCollector();
        IntPtr audioCore = (IntPtr)Native.Block(4u);
        component.init(host);
        component.setAudioCore(audioCore);
        component.getInterfaces(collector);
        // startUp returns a task. Waiting up to five seconds keeps the test from hanging if it
        // never finishes.
        Assert.True(component.startUp().Wait(5000));

        Assert.True(host.WishesTab.StartedUp);
        Assert.Equal(audioCore, (IntPtr)RipperEngine.AudioCore);
        Assert.Null(collector.AutoRipper4TrackCutRealignmentManager);
        // The handle stored at offset 8 of the native tab resolves to the host's WishesTab object.
        Assert.Same(host.WishesTab, Module1.GetBussinessLogic((WishesBussinessLogicRoot*)((byte*)RipperEngine.MusicFinderTab + 8)));
        component.close();
        // close clears that handle to 0.
        Assert.Equal(0, *(int*)((byte*)RipperEngine.MusicFinderTab + 8));
    }

    [Fact]
    public void RevertReRunsTheLastSearchByItsType()
    {
        var tab = RipperExpFn.CMusicFinderTab_Create();
        // The search text sits at tab offset 12, the flag at 20 and the search type at 16.
        Module1.CString_Assign((ATL.CString*)((byte*)tab + 12), Native.Str("Queen"));
        *((byte*)tab + 20) = 1;
        int count = RipperEngine.Log.Count;
        (int type, string search)[] cases = { (1, "SearchByStation Queen True"), (2, "SearchByPlaylist Queen"), (0, null) };
        foreach (var c in cases)
        {
            *(int*)((byte*)tab + 16) = c.type;
            Module1.MusicFinderTab_RevertEntryByStationPlaylist(tab);
            if (c.search != null)
                Assert.Equal(c.search, RipperEngine.Log[count++]);
        }
        // The final count matches only if type 0 added no log entry.
        Assert.Equal(count, RipperEngine.Log.Count);
    }
}
