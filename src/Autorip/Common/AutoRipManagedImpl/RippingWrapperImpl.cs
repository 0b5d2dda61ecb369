using System;
using System.Runtime.InteropServices;

namespace AutoRip
{
    public partial class RippingWrapper
    {
        #region METHODS

        /**
         * Starts a ripper for the server info in the rip mode.
         * @param ripMode mode made by RipperExpFn.MakeRipMode
         * @param pInfo server info of the stream; the wrapper owns it from now on
         * @param bWishHunting whether the job hunts for a wish
         * @return the started ripper
         */
        protected unsafe CRipperBase* Start(uint ripMode, CServerInfo* pInfo, [MarshalAs(UnmanagedType.U1)] bool bWishHunting)
        {
            // Releases the info from a previous Start first, so restarting does not leak it.
            DisposeUnmanagedResources();
            // From here the wrapper owns pInfo; callers must not free it.
            m_pInfo = pInfo;
            return RipperExpFn.ITormeraManager_StartRipping(m_pTormeraManager, pInfo, ripMode, bWishHunting, m_rippingThreadContext);
        }

        /**
         * Frees the server info the wrapper owns.
         */
        protected unsafe void DisposeUnmanagedResources()
        {
            if (m_pInfo == null)
                return;
            Module1.CString_Destroy(&m_pInfo->m_strUID);
            Module1.CString_Destroy(&m_pInfo->m_strRecordingJobComment);
            // Raw delete only releases memory, so the two CString members are destroyed
            // beforehand.
            Module1.delete(m_pInfo, (uint)sizeof(CServerInfo));
            // Nulling the pointer makes a repeated call return early.
            m_pInfo = null;
        }

        #endregion

        #region CONVERT_METHODS

        /**
         * Converts from managed to unmanaged server info.
         * @param streamItem the stream item
         * @return always valid pointer to struct CServerInfo
         */
        protected unsafe CServerInfo* RTStreamItemToServerInfo(IRTStreamItem streamItem)
        {
            CServerInfo* result = (CServerInfo*)Module1.@new((uint)sizeof(CServerInfo));
            // Pinning keeps the string's characters in place while they are copied into native
            // memory.
            fixed (char* uid = streamItem.StreamUID)
            {
                Module1.CString_Assign(&result->m_strUID, uid);
            }
            return result;
        }

        /**
         * Copies the base fields of a managed track event into the unmanaged one.
         * @param e the managed event
         * @param out the unmanaged event, constructed
         */
        protected static unsafe void ManagedBaseEvent_to_UnmanagedBaseEvent(ManagedTrackEndBase_Event e, BroadcastTrackEvent_Base* @out)
        {
            // Both arrays pair up by index; a new field must go at the same position in each.
            string[] texts = { e.streamId, e.songId, e.quality, e.medialoadItemId, e.medialoadItemWishlistUid, e.artist, e.title, e.position.characteristicSequence };
            ATL.CString*[] fields = { &@out->StreamId, &@out->SongId, &@out->Quality, &@out->MedialoadItemId, &@out->MedialoadItemWishlistUid, &@out->Tags.Artist, &@out->Tags.Title, &@out->Position.CharacteristicSequence };
            for (int i = 0; i < texts.Length; i++)
            {
                // Null managed strings are copied as empty text, so no null pointer reaches
                // CString_Assign.
                fixed (char* text = texts[i] ?? string.Empty)
                {
                    Module1.CString_Assign(fields[i], text);
                }
            }
            @out->Position.Bytes = e.position.sequenceOffset;
            @out->Position.ApproximateBytes = e.position.bytecount;
            @out->Position.Milliseconds = e.position.bytecountLocal;
            @out->Position.Samples = e.position.time;
            @out->Position.Frame = e.position.pollutedPart;
            @out->Position.dwFlags = (uint)e.position.pollutedPartMs;
        }

        #endregion
    }
}
