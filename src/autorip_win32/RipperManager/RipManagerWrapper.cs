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

/// <summary>
/// A factory for RippingWrappers that all share this object's manager, context and business logic.
/// </summary>
internal class RipManagerWrapper : AutoRip.IRipManagerWrapper, IDisposable
{
    /**
     * The unmanaged Tormera manager.
     */

    protected unsafe ITormeraManager* m_pTormeraManager;
	protected unsafe IRippingThreadContext* m_rippingThreadContext;
    protected AutoRip.IRadioBussinessLogic _bsLogic;

	#region METHODS

    public unsafe RipManagerWrapper(
          ITormeraManager* tormeraManager
        , IRippingThreadContext* ctx
        , AutoRip.IRadioBussinessLogic bsLogic
    )
	{
        m_pTormeraManager = tormeraManager;
		m_rippingThreadContext = ctx;
        _bsLogic = bsLogic;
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
		// Dispose frees none of the pointers this class holds.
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

    /**
   * Create RippingWrapper for particular ripping item.
   * @param itm the ripping item we will "ripBySubstream"
   * @return always non-null valid IRippingWrapper
   */
    public virtual unsafe AutoRip.IRippingWrapper CreateRippingWrapper(AutoRip.IRTRippingItem itm)
    {
        // Every call returns a new wrapper. The item's stream UID is read at once, so a null item
        // throws.
        return new AutoRip.RippingWrapper(itm, m_rippingThreadContext, _bsLogic, m_pTormeraManager);
    }
	#endregion
}
