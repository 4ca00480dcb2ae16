/*
 * Runs the background loop behind message listeners. While the state is started, it polls each
 * registered queue with its listener's selector and hands any message found to that listener. It
 * then waits on the parent manager before checking the state again. Other threads change the state
 * through SetState under a lock on this object, and the closed state ends the loop and calls
 * parent.BgTerm. What happens after a delivery depends on the parent's acknowledgement mode:
 * transactional managers roll back when a receive or a listener fails, and
 * implicit-acknowledgement managers acknowledge after the listener returns normally.
 */
using System;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * ListenerThread is the background thread use for message listeners.
   */
  internal class ListenerThread
  {
    internal ListenerThread( NativeManagerBase parent )
    {
      this.parent = parent;
      this.state = STATE_STOPPED;
      this.active = false;
      this.processing = false;
    }


    /// <summary>
    /// Entry point for the background thread. A stopped thread still loops and waits, so it keeps
    /// running until the state becomes closed.
    /// </summary>
    public void ThreadProc()
    {
      active = true;

      while ( true )
      {
        int bgState;
        lock ( this )
        {
          // The state is copied under the lock so that both checks below act on the same value.
          bgState = state;
        }

        if ( bgState == STATE_CLOSED )
          break;

        if ( bgState == STATE_STARTED )
        {
          processing = true;
          receiveAndProcessMessages();
          processing = false;
        }
        // Runs after every pass, including when stopped, so the next state check happens only
        // after the parent's wait returns.
        parent.BgWaitOn( 60000 );
      }

      parent.BgTerm();
      active = false;
    }

    public bool Active { get { return active; } }
    public bool Processing { get { return processing; } }

    /// <summary>
    /// The three values that SetState accepts and that ThreadProc tests.
    /// </summary>
    public static int STATE_CLOSED = 0;
    public static int STATE_STOPPED = 1;
    public static int STATE_STARTED = 2;
    
    /*
     * Sets the state of this background thread.
     */
    public void SetState( int state )
    {
      lock ( this )
      {
        this.state = state;
      }
    }


    /// <summary>
    /// Works on a clone of the listener table, so listeners added or removed during a pass do not
    /// disturb the enumeration. It repeats full passes over all queues until a pass finds no
    /// message or the state leaves started. For example, if queue A holds two matching messages and
    /// B none, pass one delivers A's first message, pass two A's second, and pass three finds
    /// nothing and ends.
    /// </summary>
    private void receiveAndProcessMessages()
    {
      bool allListenersDone = false;

      System.Collections.IDictionary listeners = parent.GetListenersClone();
      System.Collections.IDictionaryEnumerator en = listeners.GetEnumerator();

      while ( allListenersDone == false )
      {
        bool foundMsg = false;

        // Rewinds to the first queue for each new pass.
        en.Reset();
        while ( en.MoveNext() )
        {
          string queueName = (string)en.Key;
          ListenerInfo info = (ListenerInfo)en.Value;
          if ( info != null )
          {
            MessageListener listener = info.listener;

            QAMessage msg = null;
            bool deferred = false;
            try
            {
              msg = parent.GetMessageBySelectorNoWaitNoAck( queueName, info.selector );
            }
            catch ( QAException qae )
            {
              // A failed receive leaves msg null, so only the rollback below runs for this queue.
              deferred = true;
              parent.Log( "QAException in background receiver: " + qae.Message + " (" + qae.ErrorCode + ")" );
            }
            if ( deferred == true && parent.Mode == AcknowledgementMode.TRANSACTIONAL )
            {
              ((QATransactionalManager)parent).Rollback();
            }

            // Checked after each receive. A message already received in this step is then not
            // handed to the listener.
            if ( this.state != STATE_STARTED )
            {
              allListenersDone = true;
              break;
            }

            if ( msg != null )
            {
              foundMsg = true;
              try
              {
                listener( msg );
              }
              catch ( Exception ex )
              {
                // Listener exceptions are logged and not rethrown, so one failing listener does
                // not stop delivery to the others.
                deferred = true;
                parent.Log( "Exception in message listener: " + ex.Message );
              }
              if ( deferred == true )
              {
                if ( parent.Mode == AcknowledgementMode.TRANSACTIONAL )
                {
                  ((QATransactionalManager)parent).Rollback();
                }
              }
              else if ( parent.Mode == AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT )
              {
                ((QAManager)parent).Acknowledge( msg );
              }
            }
          }
        }

        // A pass with no message on any queue ends the method, and ThreadProc goes back to
        // waiting.
        if ( foundMsg == false )
        {
          allListenersDone = true;
        }
      }
    }


    private NativeManagerBase parent;
    private int state;
    private bool active;
    private bool processing;
  }
}
