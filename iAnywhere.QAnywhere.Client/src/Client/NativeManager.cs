/*
 * Implements the acknowledgement-mode manager over a native manager pointer. mgrBase goes to the
 * base class, and mgr is used for the calls here. Each method takes the base class lock around one
 * P/Invoke call. When the native call returns false, the method releases the lock and then calls
 * ThrowError, so the lock is never held when the error surfaces.
 */
using System;

using System.Runtime.InteropServices;
using System.Security;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * NativeManager represents the native implementation of the QAManager interface.
   */
  internal class NativeManager : NativeManagerBase, QAManager
  {
    internal NativeManager(IntPtr mgr,
                           IntPtr mgrBase) : base( mgrBase )
    {
      this.mgr = mgr;
    }


    #region PInvoke Declarations

    [DllImport( "qany10.dll" )]
    static internal extern bool _QAManager_open( IntPtr mgr, Int16 mode );

    [DllImport( "qany10.dll" )]
    static internal extern bool _QAManager_acknowledge( IntPtr mgr, IntPtr msg );
    
    [DllImport( "qany10.dll" )]
    static internal extern bool _QAManager_acknowledgeUntil( IntPtr mgr, IntPtr msg );
    
    [DllImport( "qany10.dll" )]
    static internal extern bool _QAManager_acknowledgeAll( IntPtr mgr );
    
    [DllImport( "qany10.dll" )]
    static internal extern bool _QAManager_recover( IntPtr mgr );

    #endregion


    #region QAManager Implementation

    public void Open( AcknowledgementMode mode )
    {
      AcquireLock();
      // The acknowledgement mode is passed to the native side as its 16-bit numeric value.
      if ( _QAManager_open( mgr, (short)mode ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
      // isOpen is set only after the native open succeeds and the lock is released.
      isOpen = true;
    }
    
    
    public void Acknowledge( QAMessage msg )
    {
      // The cast throws InvalidCastException for any QAMessage not created by a native manager,
      // before the lock is taken.
      IntPtr nmsg = ((NativeMessage)msg).Native;
      AcquireLock();
      if ( _QAManager_acknowledge( mgr, nmsg ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
    }
    
    
    public void AcknowledgeUntil( QAMessage msg )
    {
      // The same cast applies as in Acknowledge, so only messages created by a native manager are
      // accepted.
      IntPtr nmsg = ((NativeMessage)msg).Native;
      AcquireLock();
      if ( _QAManager_acknowledgeUntil( mgr, nmsg ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
    }
    
    
    public void AcknowledgeAll()
    {
      AcquireLock();
      if ( _QAManager_acknowledgeAll( mgr ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
    }
    
    
    public void Recover()
    {
      AcquireLock();
      if ( _QAManager_recover( mgr ) == false )
      {
        ReleaseLock();
        ThrowError();
      }
      ReleaseLock();
    }

    #endregion

    /// <summary>
    /// Native manager pointer used for the mode-specific calls here; the base class holds the base
    /// pointer.
    /// </summary>
    internal IntPtr mgr;
  }
}
