using System;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Provides access to information about the network in use.
    /// </summary>
    public interface NetworkData {
    	/// <summary>
    	/// Indicates whether the communication was with HTTP protocol.
    	/// </summary>
    	bool IsHTTP {
    		get;
    	}
    	
    	/// <summary>
    	/// Indicates whether the communication was with HTTPS protocol.
    	/// </summary>
    	bool IsTLS {
    		get;
    	}
    	
    	/// <summary>
    	/// Indicates whether the communication was end-to-end encrypted with HTTP encapsulated with TLS/SSL.
    	/// </summary>
    	bool IsEndToEndEncrypted {
    		get;
    	}
    	
    	/// <summary>
    	/// Gets the (last value associated with) a particular HTTP header (e.g., "Content-Type").
    	/// </summary>
    	string GetHTTPHeaderValue(string name);
    	
    	/// <summary>
    	/// Gets the values (as a ReadOnlyCollection) associated with a particular HTTP header (e.g., "Content-Type").
    	/// </summary>
    	System.Collections.Generic.IList<string> GetHTTPHeaderValues(string name);
    	
    	/// <summary>
    	/// Gets all HTTP headers (as a IDictionary&lt;string, IList&lt;string&gt; &gt;).
    	/// </summary>
    	System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<string>> HTTPHeaders {
    		get;
    	}

    	/// <summary>
    	/// Gets the client certificates requested by MobiLink.
    	/// </summary>
    	System.Security.Cryptography.X509Certificates.X509Certificate2Collection ClientCertificates {
    		get;
    	}
    }
}
