/*
 * Adapts the wishes business logic to the host's component interface. init must run first: it
 * initializes shared component settings, creates the native music finder tab, and attaches the
 * business logic to it. close detaches it and uninitializes. startUp hands back the business
 * logic's startup task.
 */
using System;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Wishlist;

public class WishlistTormeraComponent : ManagedInterfaces.ITormeraComponent, ManagedInterfaces.ICommandLineExecutor, IWishlistComponent
{
    private WishesAndSearchBusinessLogicBase wishesTabBusinessLogic;

    private AutoMusicTabBusinessLogic autoMusicBusinessLogic;

    private unsafe CMusicFinderTab* m_pMusicFinderTab;

    private string delayedOpenArtistBrowserCommand_ArtistName;

    public unsafe WishlistTormeraComponent()
    {
        m_pMusicFinderTab = null;
        delayedOpenArtistBrowserCommand_ArtistName = null;
    }

    public override unsafe void init(TormeraComponents.ITormeraInterfaces tormeraInterfaces)
    {
        CommonTormeraComponent.InitializeComponent(tormeraInterfaces.getTormeraSettings());
        wishesTabBusinessLogic = tormeraInterfaces.getWishesTabBusinessLogic();
        m_pMusicFinderTab = RipperExpFn.CMusicFinderTab_Create();
        // The business logic is attached to the part of the native tab that starts 8 bytes in,
        // which close frees at the same offset.
        Module1.SetBussinessLogic((WishesBussinessLogicRoot*)((byte*)m_pMusicFinderTab + 8), wishesTabBusinessLogic);
    }

    public override unsafe void close()
    {
        // Uses the tab pointer set by init, so close must follow a successful init.
        Module1.FreeBussinessLogic((WishesBussinessLogicRoot*)((byte*)m_pMusicFinderTab + 8));
        CommonTormeraComponent.UninitializeComponent();
    }

    public override unsafe void setAudioCore(IntPtr audioCore)
    {
        // The IntPtr is reinterpreted as a native IAudioCore pointer and stored through
        // Module1.SetAudioCore.
        Module1.SetAudioCore((IAudioCore*)(void*)audioCore);
    }

    public override void getInterfaces(ManagedInterfaces.InterfacesCollector collector)
    {
    }

    public override System.Threading.Tasks.Task startUp()
    {
        // Callers await the wishes logic's own startup; wishesTabBusinessLogic is set only in
        // init.
        return wishesTabBusinessLogic.startUpAsync();
    }
}
