/*
 * Wraps a native text message pointer; the second pointer goes to the NativeMessage base for
 * common message behaviour. The Text getter copies the native UTF-16 text into a managed string,
 * keeps the copy in m_str and returns it; a zero native pointer gives null and leaves m_str
 * unchanged. ClearBody clears the body by setting Text to null. WriteText, ReadText, Reset and
 * TextLength each pass straight through to one native call.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;
using System.Security;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * NativeTextMessage represents the native implementation of the QATextMessage interface.
   */
  internal class NativeTextMessage : NativeMessage, QATextMessage
  {
    internal NativeTextMessage( NativeManagerBase mgr,
                                IntPtr textMsg,
                                IntPtr msg ) : base( mgr,
                                                     msg )
    {
      this.textMsg = textMsg;
      this.m_str = null;
    }

    #region PInvoke Declarations

    [DllImport( "qany10.dll" )]
    static internal extern void _QATextMessage_setText( IntPtr msg, [MarshalAs( UnmanagedType.LPWStr )] String val );
    
    [DllImport( "qany10.dll" )]
    static internal extern IntPtr _QATextMessage_getText( IntPtr msg );
    
    [DllImport( "qany10.dll" )]
    static internal extern void _QATextMessage_writeText( IntPtr msg, [MarshalAs( UnmanagedType.LPWStr )] String val, Int32 offset, Int32 len );
    
    [DllImport( "qany10.dll" )]
    static internal extern int _QATextMessage_readText( IntPtr msg, StringBuilder val, Int32 len );
    
    [DllImport( "qany10.dll" )]
    static internal extern void _QATextMessage_reset( IntPtr msg );
    
    [DllImport( "qany10.dll" )]
    static internal extern void _QATextMessage_getTextLength( IntPtr msg, [MarshalAs( UnmanagedType.I8 )] [In, Out] ref Int64 len );
    
    #endregion


    #region QATextMessage Implementation

    public String Text
    {
      get
      {
        IntPtr ptr = _QATextMessage_getText( textMsg );
        if ( ptr == System.IntPtr.Zero )
        {
          return null;
        }
        else
        {
          m_str = Marshal.PtrToStringUni( ptr );
          return m_str;
        }
      }

      set
      {
        _QATextMessage_setText( textMsg, value );
      }
    }

    public override void ClearBody()
    {
      Text = null;
    }

    public void WriteText( String val )
    {
      // Writes the whole string from offset 0. A null val throws NullReferenceException when
      // Length is read, before any native call.
      _QATextMessage_writeText( textMsg, val, 0, val.Length );
    }

    public int ReadText( StringBuilder buf )
    {
      // The builder's current Capacity is passed as the most the native side may write. The return
      // value is whatever count the native call gives back.
      return _QATextMessage_readText( textMsg, buf, buf.Capacity );
    }

    public void Reset()
    {
      _QATextMessage_reset( textMsg );
    }

    public long TextLength
    {
      get
      {
        Int64 len = 0;
        // The length is returned through a 64-bit ref parameter that starts at 0, so 0 is returned
        // if the native side leaves it unset.
        _QATextMessage_getTextLength( textMsg, ref len );
        return len;
      }
    }

    #endregion

    private IntPtr textMsg;
    /// <summary>
    /// Holds the text most recently read through the Text getter.
    /// </summary>
    internal String m_str;
  }
}
