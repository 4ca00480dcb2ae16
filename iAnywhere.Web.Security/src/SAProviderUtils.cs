/*
 * Shared helpers for the SQL Anywhere providers: reading configuration, setting up the connection,
 * validating arguments, computing page bounds and generating salts. Each GetAttribute variant
 * removes the key it reads, so a provider calls all of them first and
 * EnsureNoUnrecognizedAttributes last, when any key still present is unknown. InitCommon chains
 * these steps for a provider's Initialize: it builds the SAConnect, then resolves and validates
 * the application name.
 */
using System;
using System.Data;
using System.Text;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Configuration.Provider;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.Management;
using System.Configuration;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Globalization;
using System.Diagnostics;
using System.Security.Principal;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Web.Security
{
    internal static class SAProviderUtils
    {
        //
        // InitValidate -
        //      Supply default name and description if they're not specified.
        //
        internal static void InitValidate(ref string name,
                                      ref NameValueCollection config,
                                      string defaultProviderName,
                                      string defaultProviderDescription)
        {
            // The config collection is changed in place by every later step, so it must exist.
            if (config == null)
                throw new ArgumentNullException("config");

            if (String.IsNullOrEmpty(name))
                name = defaultProviderName;

            // A missing or empty description is replaced by the default one.
            if (String.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                if (defaultProviderDescription != null)
                    config.Add("description", defaultProviderDescription);
            }
        }

        //
        // Init common infrastructural support for all Providers
        //
        internal static void InitCommon(NameValueCollection config, ref String applicationName, out SAConnect saConnect)
        {
            // Initialize SAConnect
            InitConnection(config, out saConnect);

            // Get <add> Attributes
            GetAttribute(config, "applicationName", ref applicationName);

            // If we don't find an application name,  generate one.
            if (String.IsNullOrEmpty(applicationName)) {
                // Used only when the configuration gives no non-empty applicationName.
                applicationName = SAProviderUtils.GenerateDefaultAppName();
            }

            // The final name must trim to between 1 and 256 characters, otherwise
            // ArgumentException is thrown.
            SAProviderUtils.ValidateParameter(ref applicationName, true, true, false, 256, "applicationName");
        }

        //
        // Init Provider Connection
        //
        internal static void InitConnection(NameValueCollection config, out SAConnect saConnect) {
            string sConnect = null;
            // Default command timeout, used unless commandTimeout is configured.
            int iTimeout = 30;

            // Checked before GetAttribute removes the two keys.
            if (!String.IsNullOrEmpty(config["connectionStringName"]) && !String.IsNullOrEmpty(config["connectionString"])) {
                throw new ProviderException("Specify 'connectionStringName' or 'connectionString', not both.");
            }

            string connectionStringName = null;
            GetAttribute(config, "connectionStringName", ref connectionStringName);

            // Get <add> connection string attribute(s)
            sConnect = GetConnectionString(connectionStringName);
            // A non-empty connectionString attribute overrides the named one; the check above
            // means at most one of them is set.
            GetAttribute(config, "connectionString", ref sConnect);
            // Accepts 0; a negative or non-numeric value throws ArgumentException.
            GetPositiveAttribute(config, "commandTimeout", ref iTimeout);

            // Reached when neither attribute was given.
            if (sConnect == null) {
                throw new ProviderException("Must specify a connection string.");
            }

            // Establish connection
            saConnect = new SAConnect(sConnect, iTimeout);
        }

        //
        // EnsureNoUnrecognizedAttributes
        //      Handle any extra attributes passed in.
        //
        internal static void EnsureNoUnrecognizedAttributes(NameValueCollection config)
        {
            // Reports only the first leftover key.
            if (config.Keys.Count > 0)
                throw new ProviderException(String.Format("Attribute '{0}' not recognized.", config.Keys[0]));
        }

        //
        // GetAttribute
        //
        internal static void GetAttribute(NameValueCollection config,
                                            string attributeName,
                                            ref string value)
        {
            string s = config[attributeName];
            // An empty value leaves the caller's value unchanged; the key is removed either way.
            if (!String.IsNullOrEmpty(s))
                value = s;
            config.Remove(attributeName);
        }

        //
        // GetAttribute
        //
        internal static void GetAttribute(NameValueCollection config,
                                            string attributeName,
                                            ref bool value)
        {
            string s = config[attributeName];
            // The comparison ignores case, so "TRUE" is accepted, but an empty value throws.
            if (s != null)
            {
                // case insensitive compare
                switch (s.ToLower())
                {
                    case "true":
                        value = true;
                        break;
                    case "false":
                        value = false;
                        break;
                    default:
                        throw new ProviderException(String.Format("Attribute '{0}' must be either 'true' or 'false'.", attributeName));
                }
            }
            config.Remove(attributeName);
        }

        //
        // GetAttribute
        //
        internal static void GetAttribute(NameValueCollection config,
                                            string attributeName,
                                            ref int value)
        {
            string s = config[attributeName];
            // No range check; a non-numeric value throws from Convert.ToInt32.
            if (s != null)
                value = Convert.ToInt32(s, CultureInfo.InvariantCulture);
            config.Remove(attributeName);
        }

        //
        // GetAttribute
        //
        internal static void GetAttribute(NameValueCollection config,
                                            string attributeName,
                                            ref MembershipPasswordFormat value)
        {
            string s = config[attributeName];
            if (s != null)
            {
                // Ignores case, so "HASHED" maps to Hashed.
                switch (s.ToLower())
                {
                    case "clear":
                        value = MembershipPasswordFormat.Clear;
                        break;
                    case "hashed":
                        value = MembershipPasswordFormat.Hashed;
                        break;
                    case "encrypted":
                        value = MembershipPasswordFormat.Encrypted;
                        break;
                    default:
                        throw new ProviderException(String.Format("Attribute '{0}' can only have values 'Clear', 'Hashed' or 'Encrypted'.", attributeName));
                }
            }
            config.Remove(attributeName);
        }

        //
        // GetPositiveAttribute
        //
        internal static void GetPositiveAttribute(NameValueCollection config,
                                                    string attributeName,
                                                    ref int value)
        {
            string s = config[attributeName];
            if (s != null)
            {
                int _int;
                try
                {
                    // A format error, an overflow and a negative value all end up as the same
                    // ArgumentException message.
                    _int = Convert.ToInt32(s, CultureInfo.InvariantCulture);
                    if (_int < 0)
                        throw new ArgumentException();
                }
                catch
                {
                    throw new ArgumentException(String.Format(
                        "The attribute '{0}' must have a value equal to or greater than 0.", attributeName));
                }
                value = _int;
            }
            config.Remove(attributeName);
        }

        //
        // GetConnectionString
        //      Fetch the specified connection from web.config file
        //
        internal static string GetConnectionString(string connectionStringName) {
            // A null name means no named string was configured; the caller then depends on the
            // connectionString attribute.
            if (connectionStringName == null) {
                return null;
            }

            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings != null) {
                return settings.ConnectionString;
            }

            // A name that is given but missing from the connectionStrings section is a
            // configuration error.
            throw new ProviderException("Connection string '" + connectionStringName + "' is not registered.");
        }

        //
        // GenerateDefaultAppName
        //      Attempt to automatically figure out the vpath.
        //
        private static String GenerateDefaultAppName() {
            try {
                // Under ASP.NET hosting this is the application's virtual path, such as "/shop".
                string appName = HostingEnvironment.ApplicationVirtualPath;
                if (String.IsNullOrEmpty(appName)) {
                    // Outside hosting the process module name is used up to its first dot:
                    // "w3wp.exe" gives "w3wp" and "my.app.exe" gives "my".
                    appName = Process.GetCurrentProcess().MainModule.ModuleName;
                    int index = appName.IndexOf('.');
                    if (index != -1) {
                        appName = appName.Remove(index);
                    }
                }

                if (String.IsNullOrEmpty(appName)) {
                    return "/";
                }
                else {
                    return appName;
                }
            } catch {
                // Any failure while reading the path or the process falls back to "/".
                return "/";
            }
        }

        //
        // ValidateParameter
        //      Trims the parameter and checks it for null, emptiness, commas
        //      and maximum length depending on input parameters.
        //
        internal static bool ValidateParameter(ref String parameter, bool checkForNull, bool checkForEmpty, bool checkForCommas, int maxSize) {
            // Null counts as valid only when checkForNull is false, and it is returned untrimmed.
            if (parameter == null)
                return !checkForNull;

            // The trimmed value is written back through ref before the checks, so the caller sees
            // it even when validation fails.
            parameter = parameter.Trim();
            // A maxSize of 0 or less turns the length check off; length is measured after
            // trimming, so "  abc  " passes a limit of 3.
            if ((checkForEmpty && parameter.Length < 1) ||
              (maxSize > 0 && parameter.Length > maxSize) ||
              (checkForCommas && parameter.Contains(",")))
                return false;

            return true;
        }

        internal static void ValidateParameter(ref String parameter, bool checkForNull, bool checkForEmpty, bool checkForCommas, int maxSize, string parameterName) {
            if (!ValidateParameter(ref parameter, checkForNull, checkForEmpty, checkForCommas, maxSize)) {
                throw new ArgumentException(String.Format("The '{0}' parameter is invalid.", parameterName));
            }
        }

        internal static void ValidateParameterArray(ref string[] parameterArray, bool checkForNull, bool checkForEmpty, bool checkForCommas, int maxSize, string parameterArrayName)
        {
            if (parameterArray == null)
                throw new ArgumentNullException(parameterArrayName);

            Hashtable valueTable = new Hashtable(parameterArray.Length);

            string arrayElementName;
            for (int i = 0; i < parameterArray.Length; i++)
            {
                arrayElementName = String.Format("{0}[{1}]", parameterArrayName, i.ToString());
                ValidateParameter(ref parameterArray[i], checkForNull, checkForEmpty, checkForCommas, maxSize, arrayElementName);
                // Duplicates are found after trimming with case-sensitive keys, so "bob" and "
                // bob" clash but "Bob" and "bob" do not.
                if (valueTable.Contains(parameterArray[i]))
                    throw new ArgumentException("Duplicate array elements found in " + parameterArrayName);
                valueTable.Add(parameterArray[i], null);
            }
        }

        //
        // ValidateEncodedValue
        //      Make sure that the Password and Answer are in a legitimate format.
        //      Should throw an exception if its not correctly formatted.
        //
        internal static void ValidateEncodedValue(string value, bool checkForNullAndEmpty, int maxLength, string variableName) {
            // value is passed by value, so the trimmed copy is discarded and only the exception
            // matters.
            ValidateParameter(ref value, checkForNullAndEmpty, checkForNullAndEmpty, false, maxLength, variableName);
        }

        internal static string GenerateSalt() {
            // 16 random bytes encode to a 24-character Base64 string ending in "==".
            byte[] buf = new byte[16];
            (new RNGCryptoServiceProvider()).GetBytes(buf);
            return Convert.ToBase64String(buf);
        }

        internal static void GetPageBounds(int pageIndex, int pageSize, out int pageLowerBound, out int pageUpperBound) {
            if (pageIndex < 0) {
                throw new ArgumentException("'pageIndex' must be greater than or equal to 0.");
            }
            if (pageSize < 1) {
                throw new ArgumentException("'pageSize' must be greater than or equal to 1.");
            }

            // long arithmetic catches overflow: pageIndex 3 and pageSize 50 give 199, while
            // pageIndex 100000000 and pageSize 100 give 10000000099, which is above Int32.MaxValue
            // and throws.
            long lUpperBound = ((long)pageIndex * (long)pageSize) + (pageSize - 1);
            if (lUpperBound > Int32.MaxValue) {
                throw new ArgumentException("The combination of 'pageIndex' and 'pageSize' cannot exceed the maximum value of System.Int32.");
            }

            // Cannot overflow, because the lower bound is never larger than the upper bound
            // checked above; pageIndex 3 and pageSize 50 give 150.
            pageLowerBound = (int)pageIndex * pageSize;
            pageUpperBound = (int)lUpperBound;
        }
    }   // class SAProviderUtils
}   // namespace iAnywhere.Web.Security
