/*
 * Implements the transactional manager over a native pointer, following the same pattern as
 * NativeManager. Each call is wrapped in the base class lock, and a false native result releases
 * the lock before ThrowError. The background listener thread calls Rollback on this type, through
 * a cast, when a receive or a listener fails.
 */
using System;

using System.Runtime.InteropServices;
using System.Security;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * NativeTransactionalManager represents the native implementation of the QATransactionalManager interface.
   */
  internal class NativeTransactionalManager : NativeManagerBase, QATransactionalManager
  {
    internal NativeTransactionalManager( IntPtr mgr,
                                         IntPtr mgrBase ) : base( mgrBase )
    {
      this.mgr = mgr;
    }


    #region PInvoke Declarations
    [DllImport( "qany10.dll" )]
    static internal extern bool _QATransactionalManager_open( IntPtr mgr );

    [DllImport( "qany10.dll" )]
    static internal extern bool _QATransactionalManager_commit( IntPtr mgr );
    
    [DllImport( "qany10.dll" )]
    static internal extern bool _QATransactionalManager_rollback( IntPtr mgr );
    #endregion


    #region QATransactionalManager Implementation

    public void Open()
    {
      AcquireLock();
      if ( _QATransactionalManager_open( mgr ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
      // isOpen is set only after the native open succeeds.
      isOpen = true;
    }
    
    
    public void Commit()
    {
      AcquireLock();
      if ( _QATransactionalManager_commit( mgr ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
    }
    
    
    public void Rollback()
    {
      AcquireLock();
      // Failure here throws through ThrowError, which also reaches the listener thread's rollback
      // calls.
      if ( _QATransactionalManager_rollback( mgr ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
    }

    #endregion

    internal IntPtr mgr;
  }
}
