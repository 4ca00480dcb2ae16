namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Callback to implement shutdown using a ServerContext.
    /// </summary>
    public delegate void ShutdownCallback( ServerContext sc );
}
