/*
 * Defines the options for an SPX link as a builder in connection-string style. A static
 * constructor fills one shared dictionary with five option definitions, and every instance passes
 * that dictionary to the base class before it parses any string it was given. Each typed property
 * reads through GetPropertyValue and writes through the base indexer, using the same private key
 * constant in both directions. ToString wraps the current ConnectionString in spx(...) or
 * SPX(...).
 */
using System.Collections.Generic;

namespace iAnywhere.Data.SQLAnywhere
{
    public sealed class SASpxOptionsBuilder : SAConnectionStringBuilderBase
    {
        /// <summary>
        /// Runs once before the first instance is built, so s_LinkOptions is filled before any
        /// instance constructor hands it to SetConnectionOptions.
        /// </summary>
        static SASpxOptionsBuilder()
        {
            s_LinkOptions = new Dictionary<string, ConnectionOptions>();
            // Each entry is stored under the same constant that is passed as its first argument.
            // Timeout is the only Int32 entry and defaults to 5, while Host and DLL default to
            // empty strings.
            s_LinkOptions[c_SearchBinderyKey] = new ConnectionOptions(c_SearchBinderyKey,
                                                                    "binsearch",
                                                                    null,
                                                                    ConnectionOptionType.String,
                                                                    "Yes");
            s_LinkOptions[c_HostKey] = new ConnectionOptions(c_HostKey,
                                                                    "host",
                                                                    null,
                                                                    ConnectionOptionType.String,
                                                                    "");
            s_LinkOptions[c_TimeoutKey] = new ConnectionOptions(c_TimeoutKey,
                                                                    "to",
                                                                    null,
                                                                    ConnectionOptionType.Int32,
                                                                    5);
            s_LinkOptions[c_DoBroadcastKey] = new ConnectionOptions(c_DoBroadcastKey,
                                                                    "dobroad",
                                                                    null,
                                                                    ConnectionOptionType.String,
                                                                    "All");
            s_LinkOptions[c_DLLKey] = new ConnectionOptions(c_DLLKey,
                                                                    "dll",
                                                                    null,
                                                                    ConnectionOptionType.String,
                                                                    "");          
        }

        /// <summary>
        /// Passing null sends construction through the string constructor, which skips parsing and
        /// leaves the options as the base class set them up.
        /// </summary>
        public SASpxOptionsBuilder() : this((string)null) { }

        public SASpxOptionsBuilder(string options)
        {
            // The option table is registered before any string is applied. Both null and empty
            // strings skip the ConnectionString assignment.
            SetConnectionOptions(s_LinkOptions);
            if (options != null && options.Length > 0)
            {
                ConnectionString = options;
            }
        }

        /// <summary>
        /// The wrapper's case follows GetUseLongNameAsKeyword. For example, a ConnectionString of
        /// "X" yields "SPX(X)" when it returns true and "spx(X)" otherwise.
        /// </summary>
        override public string ToString()
        {
            if (!GetUseLongNameAsKeyword())
                return string.Format("spx({0})", ConnectionString);
            return string.Format("SPX({0})", ConnectionString);
        }

        public string SearchBindery
        {
            get { return (string)GetPropertyValue(c_SearchBinderyKey); }
            set { this[c_SearchBinderyKey] = value; }
        }
        public string Host
        {
            get { return (string)GetPropertyValue(c_HostKey); }
            set { this[c_HostKey] = value; }
        }
        /// <summary>
        /// Casts the stored value to int, which matches the Int32 type declared for this key in the
        /// static constructor.
        /// </summary>
        public int Timeout
        {
            get { return (int)GetPropertyValue(c_TimeoutKey); }
            set { this[c_TimeoutKey] = value; }
        }
        public string DoBroadcast
        {
            get { return (string)GetPropertyValue(c_DoBroadcastKey); }
            set { this[c_DoBroadcastKey] = value; }
        }

        public string DLL
        {
            get { return (string)GetPropertyValue(c_DLLKey); }
            set { this[c_DLLKey] = value; }
        }

        #region Members
        private const string c_SearchBinderyKey = "SearchBindery";
        private const string c_HostKey = "Host";
        private const string c_TimeoutKey = "Timeout";
        private const string c_DoBroadcastKey = "DoBroadcast";
        private const string c_DLLKey = "DLL";
        /// <summary>
        /// Shared by every instance. In this class it is written only by the static constructor.
        /// </summary>
        private static Dictionary<string, ConnectionOptions> s_LinkOptions;
        #endregion
    }
}
