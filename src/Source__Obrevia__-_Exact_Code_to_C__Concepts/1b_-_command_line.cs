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

    public override unsafe void setAudioCore(IntPtr audioCore)
    {
        Module1.chl((IAudioCore*)(void*)audioCore);
    }

    public override void getInterfaces(ManagedInterfaces.InterfacesCollector collector)
    {
    }

    public override System.Threading.Tasks.Task startUp()
    {
        Task task = wishesTabBusinessLogic.startUpAsync();
        return task;
    }
}
