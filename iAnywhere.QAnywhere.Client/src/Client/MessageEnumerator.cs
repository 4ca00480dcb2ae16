/*
 * Enumerates browse results lazily. The first MoveNext after construction or Reset opens a native
 * browse handle of the kind chosen by type, using data as the queue, ID or selector. Each MoveNext
 * then fetches the next message from that handle. When the handle yields no more messages it is
 * closed and zeroed, and Reset and Dispose close any handle still open.
 */
using System;
using System.Collections;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * MessageEnumerator enumerates the messages returned by a browse operation.
   */
  internal class MessageEnumerator : IEnumerator, IDisposable
  {
    public enum BrowseType
    {
      ALL = 0,
      BY_ID = 1,
      BY_QUEUE = 2,
      BY_SELECTOR = 3
    }


    internal MessageEnumerator( NativeManagerBase mgr,
                                BrowseType type,
                                String data )
    {
      this.mgr = mgr;
      this.type = type;
      this.data = data;
      this.msg = null;
      this.hnd = IntPtr.Zero;
      this.reset = true;
    }


    /// <summary>
    /// The reset flag tells the start apart from the end, since msg is null in both cases. At the
    /// start (reset true) a browse is opened; at the end (reset false) this returns false without
    /// reopening until Reset is called.
    /// </summary>
    public bool MoveNext()
    {
      if ( msg == null && reset == false )
      {
        return false;
      }
      reset = false;
      if ( msg == null )
      {
        if ( type == BrowseType.ALL )
        {
          hnd = mgr.IBrowseMessages();
        }
        else if ( type == BrowseType.BY_QUEUE )
        {
          hnd = mgr.IBrowseMessagesByQueue( data );
        }
        else if ( type == BrowseType.BY_ID )
        {
          hnd = mgr.IBrowseMessagesByID( data );
        }
        else if ( type == BrowseType.BY_SELECTOR )
        {
          hnd = mgr.IBrowseMessagesBySelector( data );
        }
      }

      // A zero handle, from a browse that did not open, makes this return false.
      if ( !hnd.Equals( System.IntPtr.Zero ) )
      {
        msg = mgr.IBrowseNextMessage( hnd );
        if ( msg == null )
        {
          mgr.IBrowseClose( hnd );
          hnd = System.IntPtr.Zero;
        }
      }
      return ( msg != null );
    }

    public void Reset()
    {
      msg = null;
      reset = true;
      if ( !hnd.Equals( System.IntPtr.Zero ) )
      {
        mgr.IBrowseClose( hnd );
        hnd = System.IntPtr.Zero;
      }
    }

    public void Dispose()
    {
      Reset();
    }

    /// <summary>
    /// Throws before the first successful MoveNext and after the end is reached.
    /// </summary>
    public Object Current
    {
      get 
      {
        if ( msg == null )
        {
          throw new InvalidOperationException();
        }
        return msg;
      }
    }

    private NativeManagerBase mgr;
    private String data;
    private QAMessage msg;
    private BrowseType type;
    private IntPtr hnd;
    private bool reset;
  }
}
