using System.Collections.Specialized;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Represents the context of the MobiLink server in which a script is executed.
    /// </summary>
    /// <seealso cref="DBConnection"/>
    public interface ServerContext
    {
        /// <summary>
        /// Called by the server to register a listener callback for error messages.
        /// </summary>
        event LogCallback ErrorListener;
        /// <summary>
        /// Called by the server to register a listener callback for warning messages.
        /// </summary>
        event LogCallback WarningListener;
        /// <summary>
        /// Called by the server to register a listener callback for info messages.
        /// </summary>
        event LogCallback InfoListener;
        /// <summary>
        /// Called by the server to register a listener callback for shutdown messages.
        /// </summary>
        event ShutdownCallback ShutdownListener;
        /// <summary>
        /// Creates a connection to the database.
        /// </summary>
        /// <returns>A newly created DBConnection instance.</returns>
        DBConnection MakeConnection();
        /// <summary>
        /// Initiates server shutdown.
        /// </summary>
        void Shutdown();
		/// <summary>
		/// Returns an array of objects that the MobiLink Server instantiated because they implement a
		/// start interface or "engine start" API, and so don't have to be instatiated later via a SharedObject.
		/// </summary>
		/// <returns>Set of object instances, as an array; not returned in any particular order.</returns>
		object[] GetStartClassInstances();
        /// <summary>
        /// Gets all properties for a specific script version.
        /// </summary>
        /// <param name="script_version">The script version to retrieve.</param>
        /// <returns>A set of property names and values.</returns>
        NameValueCollection getPropertiesByVersion(string script_version);
        /// <summary>
        /// Gets the properties of a component for a property set.
        /// </summary>
        /// <param name="component">Scripting language name (e.g., "Java", "SQL", ".NET").</param>
        /// <param name="set">Script version.</param>
        NameValueCollection getProperties(string component, string set);
        /// <summary>
        /// Gets all script names registered with the server.
        /// </summary>
        /// <param name="component">Scripting language name (e.g., "Java", "SQL", ".NET").</param>
        /// <returns>A collection of script names.</returns>
        StringCollection getPropertySetNames(string component);
    }
}
