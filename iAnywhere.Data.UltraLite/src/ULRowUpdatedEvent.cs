/*
 * Declares delegate types for row updated, row updating and rows copied events, each taking a
 * sender and arguments.
 */
namespace iAnywhere.Data.UltraLite {
    public delegate void ULRowUpdatedEventHandler (object sender, ULRowUpdatedEventArgs e);

    public delegate void ULRowUpdatingEventHandler(object sender, ULRowUpdatingEventArgs e);

    public delegate void ULRowsCopiedEventHandler( object sender, ULRowsCopiedEventArgs rowsCopiedEventArgs );
}
