/*
 * Bridges the managed host and the native AutoRip engine. AutoRipTormeraComponent is a lazily
 * created singleton; init runs the shared native setup and builds RadioBussinessLogic, which
 * creates the native rip page and ripping context, binds the host business logic into that
 * context, and links the host logic back to itself and to a RipManagerWrapper. Most
 * RadioBussinessLogic members forward to either that business logic or the rip page. close reaches
 * the same object through the business logic's back-link to stop ripping and free the bound roots,
 * so init must come first. HistoryItemWithAutoRipFileProperties turns one native file-properties
 * struct into a history track and owns it until disposed.
 */
using System;
using System.Runtime.InteropServices;
using TormeraComponents;
using ManagedInterfaces;
using TormeraItems;

/// <summary>
/// Takes ownership of the native file-properties struct: its strings are copied into managed
/// properties at construction, and the struct is destroyed and deleted on Dispose or finalization.
/// </summary>
unsafe internal class HistoryItemWithAutoRipFileProperties : AutoRip.HistoryTrack, IDisposable
{
    /// <summary>
    /// Owned native struct; set to null after it is freed, which turns any later dispose into a
    /// no-op.
    /// </summary>
    AutoRipFileProperties* m_pFileProp;
    /// <summary>
    /// Post-processing data set by UpdateAutoRipFileDataFromPPQ or SetRippedFileData; null until
    /// one of them runs.
    /// </summary>
    TormeraItems.RippedFileData m_rippedFileData;

    public HistoryItemWithAutoRipFileProperties(AutoRipFileProperties* pFileProp, [MarshalAs(UnmanagedType.U1)] bool listenOnly, [MarshalAs(UnmanagedType.U1)] bool isFromContinous)
    {
        m_rippedFileData = null;
        m_pFileProp = pFileProp;

        // new string copies each buffer, so these managed properties stay valid after the native
        // struct is freed.
        StreamUID = new string(RipperExpFn.GetStringBuffer(&pFileProp->autoRipId));
        Artist = new string(RipperExpFn.GetStringBuffer(&pFileProp->performer));
        Title = new string(RipperExpFn.GetStringBuffer(&pFileProp->title));
        FilePath = new string(RipperExpFn.GetStringBuffer(&pFileProp->filePath));
        PlayOnly = listenOnly;
        StartTime = pFileProp->actualStartTime;
        SongUID = new string(RipperExpFn.GetStringBuffer(&pFileProp->songUID));
        Length = pFileProp->fileLen;

        IstrackFromContinuousRipping = isFromContinous;
        TrackOccurrenceUID = new string(RipperExpFn.GetStringBuffer(&pFileProp->trackOccurenceUID));
        // Forced true only for continuous-ripping items; otherwise HasRealignment keeps the base
        // class value until UpdateAutoRipFileDataFromPPQ sets it.
        if(isFromContinous == true)
            HasRealignment = true;
    }

    /// <summary>
    /// The finalizer passes false, which still frees the native struct, because both Dispose
    /// branches end in DisposeUnmanagedResources.
    /// </summary>
    ~HistoryItemWithAutoRipFileProperties()
    {
        Dispose(false);
    }

    protected virtual void Dispose(
        [MarshalAs(UnmanagedType.U1)]
        bool disposing)
    {
        // The return skips the direct call below; a second call would do nothing anyway, since the
        // pointer is already null.
        if (disposing)
        {
            DisposeManagedResources();
            return;
        }

        DisposeUnmanagedResources();
    }

    /// <summary>
    /// SuppressFinalize keeps the finalizer from running once the struct has already been freed
    /// here.
    /// </summary>
    public sealed override void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void DisposeManagedResources()
    {
        DisposeUnmanagedResources();
    }

    void DisposeUnmanagedResources()
    {
        // Null after an earlier dispose, so repeated Dispose calls, or the finalizer after
        // Dispose, do nothing.
        if (m_pFileProp == null)
            return;
        // Destroy runs the struct's own cleanup before delete releases its memory of
        // sizeof(AutoRipFileProperties) bytes; the fields cannot be touched after delete.
        RipperExpFn.AutoRipFileProperties_Destroy(m_pFileProp);
        RipperExpFn.delete(m_pFileProp, (uint)sizeof(AutoRipFileProperties));
        m_pFileProp = null;
    }

    /// <summary>
    /// Returns the owned pointer without handing over ownership; it is no longer valid once this
    /// item is disposed.
    /// </summary>
    public AutoRipFileProperties* extractAutoRipFileProperties()
    {
        return m_pFileProp;
    }

    /// <summary>
    /// Stores f, unhides it for post-processing, marks the item savable and copies f.hasRealignment
    /// into both the managed property and, while not yet disposed, the native struct.
    /// </summary>
    public override void UpdateAutoRipFileDataFromPPQ(TormeraItems.RippedFileData f)
    {
        m_rippedFileData = f;
        m_rippedFileData.isHiddenItemForPPQ = false;
        IsSavable = true;
        HasRealignment = f.hasRealignment;
        if (m_pFileProp != null)
            m_pFileProp->hasRealignment = f.hasRealignment;
    }

    public TormeraItems.RippedFileData GetRippedFileData()
    {
        return m_rippedFileData;
    }

    public void SetRippedFileData(TormeraItems.RippedFileData value)
    {
        m_rippedFileData = value;
    }
}

namespace AutoRip
{
    using ManagedInterfaces;
    using TormeraComponents;

    /// <summary>
    /// Managed entry point for AutoRip that owns the native rip page and ripping context and
    /// forwards most calls to the host business logic.
    /// </summary>
    public class RadioBussinessLogic : IManagedRadioBussinessLogic,
        GlobalPlayer.IVolumeControlListener
        {
            IRadioDataModel _dataModel;
            ManagedInterfaces.IFeaturesValidator featuresValidator;
            PostProcessing.IPostProcessing postProcessing;

            IRadioBussinessLogic _bsLogic;
            ITormeraInterfaces _tormeraInterfaces;
            Action _notificationOnWishHuntingStopped = null;

            unsafe ITormeraManager* pTormeraManager;
            /// <summary>
            /// Native rip page created in the constructor; play/pause, MP3 playback, StopAllRipping
            /// and the dialog wrapper all use it.
            /// </summary>
            unsafe CRipPage* m_pRipperDlg;

            /// <summary>
            /// Native ripping context; the business logic root sits at byte offset 8 and the config
            /// root at offset 4 inside it.
            /// </summary>
            unsafe CRippingThreadContextImpl* pRipContext;
            unsafe AutoRipJobLimitListener* pJobLimitListener;

            /**
             * Creates the managed side of AutoRip over the engine's rip page and a ripping context that reports to bsLogic.
             * @param tormeraInterfaces the host's interfaces
             * @param bsLogic the host's AutoRip business logic; it gets this and a RipManagerWrapper
             */
            public unsafe RadioBussinessLogic(ITormeraInterfaces tormeraInterfaces, IRadioBussinessLogic bsLogic)
            {
                _tormeraInterfaces = tormeraInterfaces;
                _bsLogic = bsLogic;
                _dataModel = tormeraInterfaces.getRadioDataModel();
                featuresValidator = tormeraInterfaces.getFeaturesValidator();
                postProcessing = tormeraInterfaces.getPostProcessing();
                pTormeraManager = RipperExpFn.ITormeraManager_Instance();
                m_pRipperDlg = RipperExpFn.CRipPage_Create(_dataModel);
                pRipContext = RipperExpFn.CRippingThreadContextImpl_Create();
                // Creates the business logic root at offset 8 of the context and binds bsLogic to
                // it; OnTormeraIsClosing frees the root at that same address, so both offsets must
                // stay equal.
                Module1.SetBussinessLogic(Module1.CreateBussinessLogic((RadioBussinessLogicRoot*)((nint)pRipContext + 8)), bsLogic);
                // Same for the config root at offset 4, bound to a new RippingContextConfig that
                // reads its values from the native side.
                Module1.SetRippingContextConfig(Module1.CreateRippingContextConfig((RippingContextConfigRoot*)((nint)pRipContext + 4)), new RippingContextConfig());
                // Back-link through which AutoRipTormeraComponent.StopOperations later reaches
                // this object.
                bsLogic.ManagedRadioBussinessLogic = this;
                // The RipManagerWrapper passes this same manager and context to every
                // RippingWrapper it creates.
                bsLogic.RipManager = new RipManagerWrapper(pTormeraManager, (IRippingThreadContext*)pRipContext, bsLogic);
            }

            #region IManagedRadioBussinessLogic Members
            /// <summary>
            /// Stops managed ripping first, then the native rip page.
            /// </summary>
            public virtual unsafe void StopAllRipping()
            {
               _bsLogic.StopAllRipping();
                RipperExpFn.CRipPage_StopAllRipping(m_pRipperDlg);
            }

            /// <summary>
            /// Stops automatic and then manual jobs; unlike StopAllRipping it leaves the native rip
            /// page alone.
            /// </summary>
            public virtual void StopCurrentJob()
            {
                _bsLogic.StopAutomatic();
                _bsLogic.StopManual();
            }

            public virtual void OnLicenseChanged()
            {
                // When the license no longer allows AutoRip, all ripping stops first; ripping
                // limits are updated in either case.
                if (!featuresValidator.isFeatureAllowed(EnumTormeraFeatures.AutoRip, false))
                    StopAllRipping();
                _bsLogic.UpdateRippingLimits();
            }

            /// <summary>
            /// Returns a new wrapper on each call; all of them share the one rip page pointer.
            /// </summary>
            public virtual unsafe IUnmanagedDialogWrapper getRipperDlgWrapper()
            {
                return new AutoRipUI.RipperDlgWrapper(m_pRipperDlg);
            }

            public virtual void StopStreamWishHunting(string streamUID)
            {
                _bsLogic.StopStreamWishHunting(streamUID);
            }

            public virtual unsafe void OnPlayPause([MarshalAs(UnmanagedType.U1)] bool bPause)
            {
                if (m_pRipperDlg != null)
                {
                    RipperExpFn.CRipPage_OnPlayPause(m_pRipperDlg, bPause);
                }
            }

            /// <summary>
            /// With a rip page window, the buffer goes to it through PostMessageW; with no window,
            /// this method destroys and deletes the buffer itself.
            /// </summary>
            public virtual unsafe void PlayMp3Buffer(IntPtr mp3Buffer)
            {
                MP3_BUFFER* pRadioMp3Buffer = (MP3_BUFFER*)(mp3Buffer.ToPointer());
                HWND__* hWnd = m_pRipperDlg == null ? null : m_pRipperDlg->hWnd;
                if (hWnd != null)
                {
                    RipperExpFn.PostMessageW(hWnd, RipperExpFn.PlayMp3BufferMessage, pRadioMp3Buffer, 0L);
                }
                else if (pRadioMp3Buffer != null)
                {
                    RipperExpFn.MP3_BUFFER_Destroy(pRadioMp3Buffer);
                    RipperExpFn.delete(pRadioMp3Buffer, (uint)sizeof(MP3_BUFFER));
                }
            }

            /// <summary>
            /// Statistics are collected before they are uploaded.
            /// </summary>
            public virtual unsafe void UploadCutStatistics()
            {
                RipperExpFn.CutStatistics_Collect();
                RipperExpFn.CutStatistics_Upload();
            }

            /// <summary>
            /// InitCO and EndCO only toggle the flag on bsLogic, which IsCOInit reads back;
            /// IsCriticalOperationActive asks bsLogic separately.
            /// </summary>
            public virtual void InitCO()
            {
                _bsLogic.CriticalOperationState = true;
            }

            public virtual void EndCO()
            {
                _bsLogic.CriticalOperationState = false;
            }

            public virtual bool IsCOInit()
            {
                return _bsLogic.CriticalOperationState;
            }

            public virtual bool IsCriticalOperationActive()
            {
                return _bsLogic.IsCriticalOperationActive();
            }

            public virtual void AddManualStationLocaly(ManualAddedStation st)
            {
                _bsLogic.AddManualFavoriteStation(st);
            }

            /// <summary>
            /// Expected once per instance: after stopping, it frees the two roots the constructor
            /// created, at the same offsets.
            /// </summary>
            public virtual unsafe void OnTormeraIsClosing()
            {
                StopAllRipping();
                Module1.FreeBussinessLogic((RadioBussinessLogicRoot*)((nint)pRipContext + 8));
                Module1.FreeRippingContextConfig((RippingContextConfigRoot*)((nint)pRipContext + 4));
            }

            #endregion
    }

    /// <summary>
    /// Singleton host component that wires the AutoRip business logic into the application.
    /// </summary>
    public class AutoRipTormeraComponent : ITormeraComponent, IAutoRipper4TrackCutRealignmentManager
    {
        RipperCommandLineExecutor commandLineExecutor;
        IRadioBussinessLogic bussinessLogic;
        RadioBussinessLogic radioBussinessLogic;
        ITormeraInterfaces tormeraInterfacesProvider;

        /// <summary>
        /// Created on the first Instance() call and reused afterwards.
        /// </summary>
        static AutoRipTormeraComponent theComponent = null; // Singleton

        public static AutoRipTormeraComponent Instance()
        {
            if (null == theComponent)
                theComponent = new AutoRipTormeraComponent();
            return theComponent;
        }

        /// <summary>
        /// Sets bussinessLogic and builds RadioBussinessLogic, which registers itself on that
        /// logic; close needs both, so this must run first.
        /// </summary>
        public override void init(ITormeraInterfaces tormeraInterfaces)
        {
            tormeraInterfacesProvider = tormeraInterfaces;
            CommonTormeraComponent.InitializeComponent(tormeraInterfaces.getTormeraSettings());
            bussinessLogic = tormeraInterfaces.getRadioBussinessLogic();
            radioBussinessLogic = new RadioBussinessLogic(tormeraInterfaces, bussinessLogic);
        }

        /// <summary>
        /// Stops ripping through the business logic's back-link, then lowers the shared count; the
        /// XML parser is cleaned up only when that count reaches zero.
        /// </summary>
        public override void close()
        {
            StopOperations();
            CommonTormeraComponent.UninitializeComponent();
        }

        public override unsafe void setAudioCore(IntPtr audioCore)
        {
            RipperExpFn.SetAudioCore((IAudioCore*)audioCore.ToPointer());
        }

        public override void getInterfaces(InterfacesCollector collector)
        {
            // Registers this component as the track-cut realignment manager.
            collector.setAutoRipper4TrackCutRealignmentManager(this);
        }

        public IRadioBussinessLogic GetBussinessLogic()
        {
            return bussinessLogic;
        }

        private void StopOperations()
        {
            bussinessLogic.ManagedRadioBussinessLogic.OnTormeraIsClosing();
        }
        
        /// <summary>
        /// Private so that instances come only from Instance().
        /// </summary>
        private AutoRipTormeraComponent()
        {
            bussinessLogic = null;
            radioBussinessLogic = null;
            commandLineExecutor = new RipperCommandLineExecutor();
        }
    }
}
