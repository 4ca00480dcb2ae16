namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Delegate that UltraLite.NET clients can code to receive informational message events.
    /// </summary>
    /// <param name="obj">
    /// Instance of the object that threw the event (eg. Connection).
    /// </param>
    /// <param name="args">
    /// Encapsulation of the message.
    /// </param>
    public delegate void ULInfoMessageEventHandler(object obj, ULInfoMessageEventArgs args);
}
