namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Callback to implement logging using a ServerContext.
    /// </summary>
    public delegate void LogCallback( ServerContext sc, LogMessage message );
}
