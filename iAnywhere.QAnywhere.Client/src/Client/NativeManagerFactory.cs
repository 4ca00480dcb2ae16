/*
 * Creates managers through the native factory in qany10.dll. The constructor initialises the
 * native factory and keeps its handle in a static field shared by all instances, and the finalizer
 * terminates it. Each create method calls the native constructor and, on a zero pointer, throws
 * using the native last error if it is nonzero, or a generic message naming the INI file if it is
 * zero. On success it fetches the manager's base pointer and wraps both pointers in a managed
 * manager. The Hashtable overloads create a manager without an INI file and then set each entry as
 * a property.
 */
using System;

using System.Runtime.InteropServices;
using System.Security;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * NativeManagerFactory is the native manager factory.  This class
   * implements the QAManagerFactory interface.
   * It uses the PInvoke interface of the C++ API.
   */
  internal class NativeManagerFactory : QAManagerFactory
  {
    /// <summary>
    /// The static delete methods do nothing while this is null.
    /// </summary>
    internal static QAManagerFactory singleton = null;

    /// <summary>
    /// Static, so a second construction overwrites the handle that every instance and the static
    /// delete methods use.
    /// </summary>
    private static IntPtr mgrFactory;

    internal NativeManagerFactory()
    {
      mgrFactory = QAnywhereFactory_init();
      if ( mgrFactory == System.IntPtr.Zero )
      {
        throw new QAException( "Problem creating manager factory" );
      }
    }


    /// <summary>
    /// Terminates the native factory when the garbage collector finalizes an instance; the call
    /// takes no handle.
    /// </summary>
    ~NativeManagerFactory()
    {
      QAnywhereFactory_term();
    }



    /*****************************************
     * Implementation of the QAManagerFactory
     *****************************************/
    public override QAManager CreateQAManager( String iniFile )
    {
      IntPtr mgr = _QAManagerFactory_createQAManager( mgrFactory, iniFile );
      if ( mgr == IntPtr.Zero )
      {
        // With a null INI file and an error code of 0, the message ends right after "INI file: ",
        // because concatenating null adds nothing.
        int err = LastError;
        if ( err != 0 )
        {
          throw new QAException( LastErrorMessage, err );
        }
        else
        {
          throw new QAException( "Problem creating manager from INI file: " + iniFile );
        }
      }

      // Both the derived pointer and its base pointer are kept: the base pointer goes to
      // NativeManagerBase and the other to NativeManager's own calls.
      IntPtr mgrBase = _QAManager_getBase( mgr );

      return new NativeManager( mgr, mgrBase );
    }


    public override QATransactionalManager CreateQATransactionalManager( String iniFile )
    {
      IntPtr mgr = _QAManagerFactory_createQATransactionalManager( mgrFactory, iniFile );
      if ( mgr == IntPtr.Zero )
      {
        int err = LastError;
        if ( err != 0 )
        {
          throw new QAException( LastErrorMessage, err );
        }
        else
        {
          throw new QAException( "Problem creating manager from INI file: " + iniFile );
        }
      }

      // Same as CreateQAManager, but using the transactional base accessor and wrapper.
      IntPtr mgrBase = _QATransactionalManager_getBase( mgr );

      return new NativeTransactionalManager( mgr, mgrBase );
    }


    /*
     * Without an INI file the native manager takes its compiled defaults; the properties of a
     * hash table are then set on it one by one.
     */
    public override QAManager CreateQAManager()
    {
      return CreateQAManager( (String)null );
    }

    public override QAManager CreateQAManager( System.Collections.Hashtable properties )
    {
      QAManager mgr = CreateQAManager();
      // Keys and values are cast to String, so a non-string entry throws InvalidCastException, and
      // a null table throws NullReferenceException, in both cases after the manager has already
      // been created.
      foreach ( System.Collections.DictionaryEntry prop in properties )
      {
        mgr.SetProperty( (String)prop.Key, (String)prop.Value );
      }
      return mgr;
    }

    public override QATransactionalManager CreateQATransactionalManager()
    {
      return CreateQATransactionalManager( (String)null );
    }

    public override QATransactionalManager CreateQATransactionalManager( System.Collections.Hashtable properties )
    {
      QATransactionalManager mgr = CreateQATransactionalManager();
      // Same property loop and casts as the QAManager overload.
      foreach ( System.Collections.DictionaryEntry prop in properties )
      {
        mgr.SetProperty( (String)prop.Key, (String)prop.Value );
      }
      return mgr;
    }


    /*
     * Returns the last error code.
     */
    public int LastError
    {
      get
      {
        // Queried from the native factory on each read, so it reflects the most recent native
        // failure.
        return _QAManagerFactory_getLastError( mgrFactory );
      }
    }


    /*
     * Returns the last error message.
     */
    public String LastErrorMessage
    {
      get
      {
        IntPtr ptr = _QAManagerFactory_getLastErrorMsg( mgrFactory );
        if ( ptr == System.IntPtr.Zero )
        {
          return null;
        }
        else
        {
          // The native message is read as a UTF-16 string; a zero pointer gives null instead.
          return Marshal.PtrToStringUni( ptr );
        }
      }
    }


    internal static void DeleteQAManager( IntPtr mgr )
    {
      if ( singleton == null )
      {
        return;
      }
      // Frees a native manager through the shared factory handle.
      _QAManagerFactory_deleteQAManager( mgrFactory, mgr );
    }

    internal static void DeleteQATransactionalManager( IntPtr mgr )
    {
      if ( singleton == null )
      {
        return;
      }
      _QAManagerFactory_deleteQATransactionalManager( mgrFactory, mgr );
    }


    #region PInvoke declarations

    [DllImport( "qany10.dll" )]
    static internal extern IntPtr QAnywhereFactory_init();

    [DllImport( "qany10.dll" )]
    static internal extern void QAnywhereFactory_term();

    /// <summary>
    /// The INI path is marshalled as a UTF-16 string, and null passes a null pointer.
    /// </summary>
    [DllImport( "qany10.dll" )]
    static internal extern IntPtr _QAManagerFactory_createQAManager( IntPtr mgrFactory, [MarshalAs( UnmanagedType.LPWStr )] String iniFile );
    
    [DllImport( "qany10.dll" )]
    static internal extern IntPtr _QAManagerFactory_createQATransactionalManager( IntPtr mgrFactory, [MarshalAs( UnmanagedType.LPWStr )] String iniFile );
    
    [DllImport( "qany10.dll" )]
    static internal extern IntPtr _QAManager_getBase( IntPtr mgr );
    
    [DllImport( "qany10.dll" )]
    static internal extern IntPtr _QATransactionalManager_getBase( IntPtr mgr );
    
    [DllImport( "qany10.dll" )]
    static internal extern void _QAManagerFactory_deleteQAManager( IntPtr mgrFactory, IntPtr mgr );

    [DllImport( "qany10.dll" )]
    static internal extern void _QAManagerFactory_deleteQATransactionalManager( IntPtr mgrFactory, IntPtr mgr );

    [DllImport( "qany10.dll" )]
    static internal extern int _QAManagerFactory_getLastError( IntPtr mgrFactory );
    
    [DllImport( "qany10.dll" )]
    static internal extern IntPtr _QAManagerFactory_getLastErrorMsg( IntPtr mgrFactory );
    #endregion
  }
}
