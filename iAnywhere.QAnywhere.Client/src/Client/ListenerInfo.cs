using System;

namespace iAnywhere.QAnywhere.Client
{
  /*
   * ListenerInfo holds a message listener and its selector.
   */
  internal class ListenerInfo
  {
    /// <summary>
    /// The selector is passed through unchanged to the selector-based receive for this listener's
    /// queue.
    /// </summary>
    public ListenerInfo( String selector, 
                         MessageListener listener )
    { 
      this.selector = selector;
      this.listener = listener;
    }

    public String selector;
    public MessageListener listener;
  }
}
