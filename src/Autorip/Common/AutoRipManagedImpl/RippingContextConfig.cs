using System;
using System.Linq;
using System.Runtime.InteropServices;
using ManagedInterfaces;

namespace AutoRip
{
    /**
     * Thin wrapper around ripping context configuration functions.
     */
    public class RippingContextConfig : IDisposable
    {
        #region METHODS

        /**
         * Default only constructor.
         */
        public RippingContextConfig()
            : base()
        {
        }

        /**
         * Private dispose for IDisposable implementation.
         * @note Currently we don't have anything to dispose.
         */
        void DisposeManagedResources()
        {
        }
        #endregion

        #region PROPERTIES

        /**
         * Indicates whether ripping process would stop if track is too long.
         */
        public virtual unsafe bool StopIfTrackIsTooLong
        {
            // Each read asks the unmanaged context config again; this class caches nothing.
            get { return RipperExpFn.RippingConfig_StopIfTrackIsTooLong(RipperExpFn.GetRippingContextConfig());}
        }

        /**
         * Time limit of track before automatic ripping process is stopped.
         */

        public virtual unsafe int StopIfTrackIsLongerThan
        {
            // The unmanaged result is cast to int without a range check.
            get { return (int)RipperExpFn.RippingConfig_StopIfTrackIsLongerThan(RipperExpFn.GetRippingContextConfig());}
        }

        /**
         * Indicates whether automatic ripping process will be stopped if station is Far East.
         */
        public virtual unsafe bool StopIfStationIsFarEast
        {
            get { return RipperExpFn.RippingConfig_StopIfStationIsFarEast(RipperExpFn.GetRippingContextConfig());}
        }
        #endregion

        #region IDisposable_IMPLEM

        /**
         * Protected Dispose.
         * @param disposing true when called from Dispose()
         */
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path does any work; no finalizer is declared here, so a false
            // argument does nothing.
            if (disposing)
            {
                DisposeManagedResources();
            }
        }

        /**
         * Public Dispose.
         */
        public void Dispose()
        {
            Dispose(true);
            // This stops a finalizer added by a derived class from running after Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
