using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using TormeraComponents;


using Tormera.Common;

using TormeraItems;
using System.Security;

namespace AutoRip
{
    /**
     * This implements a simple wrapper around ripping "action" calls in the unmanaged AutoRip component.
     * Note that this class stores identification for the CServerInfo/ManagedStation (the ripping context of sorts), not for the active ripping job. So don't get
     * confused when you try to implement recovery and call ResetRequestNumber() after (unasynchronous) StartXYZ() - albeit then you would need some
     * kind of extremely complex "natural AbortListenJob" call.
     * Care for the desired behaviour in such situation remote, since you wouldn't want to interfere e.g.:
     * Current job: play only
     * Problem occurs -> StartPlayOnly
     * Yes, now ripping the same stream, ALSO, in play only mode
     * Got problem -> ResetRequestNumber
     * Woops, client's opening all streams
     * => in general these two methods are indepedent, and it's a caller's responsibility to ensure proper usage
     */

    public partial class RippingWrapper : IRippingWrapper, IDisposable
    {
        /**
         * The unmanaged Tormera Manager.
         */
        protected unsafe ITormeraManager* m_pTormeraManager;

        /**
         * The ripping thread context.
         */
        protected unsafe IRippingThreadContext* m_rippingThreadContext;


        /**
         * The current unmanaged ripper.
         */
        protected unsafe CRipperBase* m_pRipper;

        /**
         * The ripping item.
         */
        protected IRTRippingItem m_rippingItem;

        /**
         * The managed business logic object for ripping.
         */
        protected IRadioBussinessLogic m_bsLogic;

        /**
         * The server info for this.
         */
        protected unsafe CServerInfo* m_pInfo;

        /**
         * UID of this
         */
        protected string m_strUID;

        #region METHODS

        /**
         * Constructs the wrapper from existing ripping context and ripping item.
         * @note THROWS : if itm is null
         */
        public unsafe RippingWrapper(IRTRippingItem itm, IRippingThreadContext* context, IRadioBussinessLogic bsLogic, ITormeraManager* pTormeraManager)
        {
            m_pTormeraManager = pTormeraManager;
            // Info and ripper stay null until a Start method runs, so ResetRequestNumber before
            // that passes a null ripper to the engine.
            m_pInfo = null;
            m_pRipper = null;
            m_rippingThreadContext = context;
            m_bsLogic = bsLogic;
            m_rippingItem = itm;
            // A null item throws here. The UID is read once, and StreamUID returns this copy.
            m_strUID = itm.StreamItem.StreamUID;
        }

        #region IDisposable_IMPLEM

        /**
         * Empty, but you should call Dispose()/SuppressFinalize() for future-proofing.
         */
        ~RippingWrapper()
        {
            // The finalizer path runs only the unmanaged cleanup, since managed members may
            // already be collected.
            Dispose(false);
        }

        void DisposeManagedResources()
        {
            // Both dispose paths end in the same unmanaged cleanup, and SuppressFinalize keeps the
            // finalizer from running it a second time.
            DisposeUnmanagedResources();
        }

        /**
         * Protected Dispose.
         * @param disposing true when called from Dispose(), false when called from the finalizer
         */
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeManagedResources();
            }
            else
            {
                DisposeUnmanagedResources();
            }
        }

        /**
         * Public Dispose.
         */
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /**
         * Start manual stream job.
         */
        public virtual unsafe void StartManual([MarshalAs(UnmanagedType.U1)] bool continuous)
        {
            int flags;
            // A new server info is built from the current stream item each time a job starts.
            CServerInfo* info = RTStreamItemToServerInfo(m_rippingItem.StreamItem);
            // Mode 4 with flag 32 when continuous, 64 otherwise. StartAutomatic uses mode 1 with
            // 64 and StartPlayOnly uses mode 4 with 128.
            if (continuous)
            {
                flags = 32;
            }
            else
            {
                flags = 64;
            }
            // Each Start replaces m_pRipper, so ResetRequestNumber always acts on the most
            // recently started ripper.
            m_pRipper = this.Start(RipperExpFn.MakeRipMode(4, (ushort)flags), info, false);
        }

        /**
         * Start automatic stream job.
         */
        public virtual unsafe void StartAutomatic()
        {
            CServerInfo* info = RTStreamItemToServerInfo(m_rippingItem.StreamItem);
            m_pRipper = this.Start(RipperExpFn.MakeRipMode(1, 64), info, false);
        }

        /**
         * Start play only stream job.
         */
        public virtual unsafe void StartPlayOnly()
        {
            CServerInfo* info = RTStreamItemToServerInfo(m_rippingItem.StreamItem);
            m_pRipper = this.Start(RipperExpFn.MakeRipMode(4, 128), info, false);
        }

        /**
         * Get the stream UID.
         */
        public virtual string StreamUID
        {
            get { return m_strUID; }
        }

        /**
         * Reset number of request for stream.
         */
        public virtual unsafe void ResetRequestNumber()
        {
            // This is independent of the running job; see the class note on ordering with Start
            // calls.
            RipperExpFn.CRipperBase_ResetRequestNumber(m_pRipper);
        }

        #endregion

        #region CONVERT_METHODS

        /**
         * Converts from managed to unmanaged track end event.
         * @param e input from managed dll with details on why a track ending was fired
         * @param p out parameter that takes the data and returns it to the caller
         */
        protected static unsafe void ManagedEndEvent_to_UnmanagedEndEvent(ManagedTrackEndBase_Event e, BroadcastTrackEndEvent* @out)
        {
            @out->silenceDetection = e.silenceDetection;
            @out->fingerprintCutting = e.fingerprintCutting;
            // The base fields are copied through a pointer cast, which relies on the end event
            // starting with the base event layout.
            RippingWrapper.ManagedBaseEvent_to_UnmanagedBaseEvent(e, (BroadcastTrackEvent_Base*)@out);
            // Matching ignores case: "Fine" maps to 0 and "ThrowAway" to 1. Any other or null
            // status leaves out->status as it was.
            if (string.Compare(e.status, "Fine", true) == 0)
            {
                @out->status = 0;
                return;
            }
            if (string.Compare(e.status, "ThrowAway", true) == 0)
            {
                @out->status = 1;
            }
        }

        /**
         * Converts from managed to unmanaged server info.
         * @param streamItem the stream item
         * @param recordingJobComment comment of the recording job
         * @return always valid pointer to struct CServerInfo
         */
        protected unsafe CServerInfo* RTStreamItemToServerInfo(IRTStreamItem streamItem, ATL.CAtlString* recordingJobComment)
        {
            CServerInfo* result = RTStreamItemToServerInfo(streamItem);
            // Same conversion as the one-argument overload, with the recording job comment added
            // to the result.
            RipperExpFn.CServerInfo_SetRecordingJobComment(result, recordingJobComment);
            return result;
        }

        #endregion
    }
}
