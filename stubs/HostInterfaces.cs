// Stand-in for the host program Tormera's interface assemblies (ManagedInterfaces, TormeraComponents, TormeraItems,
// Tormera.Common, JobLimit, GlobalPlayer, PostProcessing): the types the components are handed, called members only.
using System;
using System.Threading.Tasks;

namespace ManagedInterfaces
{
    /** A plug-in component of the host: the host starts it with its interfaces and closes it on exit. */
    public abstract class ITormeraComponent
    {
        public abstract void init(TormeraComponents.ITormeraInterfaces tormeraInterfaces);

        public abstract void close();

        public abstract void setAudioCore(IntPtr audioCore);

        public abstract void getInterfaces(InterfacesCollector collector);

        public virtual Task startUp() { return Task.CompletedTask; }
    }

    public interface ICommandLineExecutor { }

    public interface IUnmanagedDialogWrapper { }

    public interface IAutoRipper4TrackCutRealignmentManager { }

    /** What the components register with the host. */
    public class InterfacesCollector
    {
        public IAutoRipper4TrackCutRealignmentManager AutoRipper4TrackCutRealignmentManager { get; private set; }

        public void setAutoRipper4TrackCutRealignmentManager(IAutoRipper4TrackCutRealignmentManager manager)
        {
            AutoRipper4TrackCutRealignmentManager = manager;
        }
    }

    public enum EnumTormeraFeatures { AutoRip }

    public interface IFeaturesValidator
    {
        bool isFeatureAllowed(EnumTormeraFeatures feature, bool showMessage);
    }

    /** The host's licence check: no feature is allowed unless a test's own call allows it. */
    public class FeaturesValidator : IFeaturesValidator
    {
        readonly System.Collections.Generic.HashSet<EnumTormeraFeatures> m_allowed = new System.Collections.Generic.HashSet<EnumTormeraFeatures>();

        public void AllowForTest(EnumTormeraFeatures feature) { m_allowed.Add(feature); }

        public bool isFeatureAllowed(EnumTormeraFeatures feature, bool showMessage) { return m_allowed.Contains(feature); }
    }
}

namespace TormeraComponents
{
    public interface ITormeraSettings
    {
        IntPtr getUnmanagedRSConfig();
        IntPtr getTranslatableStrings();
        void SetLanguageInDll(int language);
    }

    /** What the host hands each component when it starts it. */
    public interface ITormeraInterfaces
    {
        ITormeraSettings getTormeraSettings();
        AutoRip.IRadioBussinessLogic getRadioBussinessLogic();
        AutoRip.IRadioDataModel getRadioDataModel();
        ManagedInterfaces.IFeaturesValidator getFeaturesValidator();
        PostProcessing.IPostProcessing getPostProcessing();
        Wishlist.WishesAndSearchBusinessLogicBase getWishesTabBusinessLogic();
    }

    /** The host's settings: its native UI config and translatable strings, and the language set in the native code. */
    public unsafe class TormeraSettings : ITormeraSettings
    {
        readonly IntPtr m_config = (IntPtr)Module1.@new(4u);
        readonly IntPtr m_strings = (IntPtr)Module1.@new(4u);

        public int Language { get; private set; } = -1;

        public IntPtr getUnmanagedRSConfig() { return m_config; }

        public IntPtr getTranslatableStrings() { return m_strings; }

        public void SetLanguageInDll(int language) { Language = language; }
    }

    /** The host's interfaces, as the host creates them. */
    public class TormeraInterfaces : ITormeraInterfaces
    {
        public ITormeraSettings Settings = new TormeraSettings();
        public AutoRip.RadioBusinessLogicHost BussinessLogic = new AutoRip.RadioBusinessLogicHost();
        public AutoRip.RadioDataModel DataModel = new AutoRip.RadioDataModel();
        public ManagedInterfaces.FeaturesValidator FeaturesValidator = new ManagedInterfaces.FeaturesValidator();
        public PostProcessing.IPostProcessing PostProcessing = new PostProcessing.PostProcessingQueue();
        public Wishlist.WishesAndSearchBusinessLogicBase WishesTab = new Wishlist.WishesAndSearchBusinessLogicBase();

        public ITormeraSettings getTormeraSettings() { return Settings; }
        public AutoRip.IRadioBussinessLogic getRadioBussinessLogic() { return BussinessLogic; }
        public AutoRip.IRadioDataModel getRadioDataModel() { return DataModel; }
        public ManagedInterfaces.IFeaturesValidator getFeaturesValidator() { return FeaturesValidator; }
        public PostProcessing.IPostProcessing getPostProcessing() { return PostProcessing; }
        public Wishlist.WishesAndSearchBusinessLogicBase getWishesTabBusinessLogic() { return WishesTab; }
    }
}

namespace TormeraItems
{
    public class RippedFileData
    {
        public bool isHiddenItemForPPQ = true;
        public bool hasRealignment;
    }
}

namespace Tormera.Common
{
    public enum RS_TormeraLanguage { RS_Language_English = 0 }

    public enum ECommandType { cmdUndefined }
}

namespace JobLimit
{
    public interface IJobManagerWrapper { }
}

namespace GlobalPlayer
{
    public interface IVolumeControlListener { }
}

namespace PostProcessing
{
    public interface IPostProcessing { }

    public class PostProcessingQueue : IPostProcessing { }
}
