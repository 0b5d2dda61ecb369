/*
 * Wraps a native rip page pointer as an IUnmanagedDialogWrapper; the constructor only stores it,
 * and nothing here reads or frees it.
 */
using ManagedInterfaces;
using System.Diagnostics.Contracts;
using TormeraComponents;

using TormeraItems;
using JobLimit;

namespace AutoRipUI
{
    internal class RipperDlgWrapper : IUnmanagedDialogWrapper
    {
        private unsafe CRipPage* m_pRipperDlg;

        public unsafe RipperDlgWrapper(CRipPage* pRipperDlg)
        {
            m_pRipperDlg = pRipperDlg;
        }
    }
}
