/*
 * Wraps a native job section manager pointer behind IJobManagerWrapper. The constructor only
 * stores the pointer and nothing here frees it. Dispose follows the usual dispose pattern, but it
 * releases nothing yet because DisposeManagedResources is empty and the class declares no
 * finalizer.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using TormeraComponents;
using Tormera.Common;

using TormeraItems;

using JobLimit;

public class JobManagerWrapper : IJobManagerWrapper, IDisposable
{
    #region PROTECTED_NAMES

    /**
     * Wrapped IJobSectionManager instance.
     */
    protected unsafe IJobSectionManager* m_pManager;
    #endregion

    #region METHODS

    public unsafe JobManagerWrapper(IJobSectionManager* pManager)
    {
        m_pManager = pManager;
    }

    #region IDisposable_IMPLEM

    /**
     * Empty, but you should call Dispose()/SuppressFinalize() for future-proofing.
     */
    void DisposeManagedResources()
    {
    }

    /**
     * Protected Dispose.
     * @param disposing true when called from Dispose()
     */
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Only the public Dispose passes true, so the managed cleanup hook runs from that path
        // alone.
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
        GC.SuppressFinalize(this);
    }
    #endregion

    #endregion
}
