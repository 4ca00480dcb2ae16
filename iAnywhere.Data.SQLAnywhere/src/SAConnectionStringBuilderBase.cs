using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace iAnywhere.Data.SQLAnywhere
{
    /// <summary>
    /// A connection string builder over a table of known options. An option may be written by its
    /// long name (the property key), its short keyword or its alternative name; the builder keeps
    /// each option once, under the keyword of its style: short keywords, or long names when the
    /// string it was given wrote an option by its long name. Values are kept in the option's type,
    /// and an option that is not set reads as its default.
    /// </summary>
    public class SAConnectionStringBuilderBase : DbConnectionStringBuilder
    {
        private Dictionary<string, ConnectionOptions> _options = new Dictionary<string, ConnectionOptions>();
        private bool _useLongNameAsKeyword;

        protected void SetConnectionOptions(Dictionary<string, ConnectionOptions> options)
        {
            _options = options;
        }

        protected bool GetUseLongNameAsKeyword()
        {
            return _useLongNameAsKeyword;
        }

        public new string ConnectionString
        {
            get { return base.ConnectionString; }
            set
            {
                // The style follows the string: one option written by its long name makes it long.
                DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
                parsed.ConnectionString = value;
                _useLongNameAsKeyword = false;
                foreach (string keyword in parsed.Keys)
                {
                    ConnectionOptions option = FindOption(keyword);
                    if (option != null && string.Equals(keyword, option.Key, StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(keyword, option.ShortName, StringComparison.OrdinalIgnoreCase))
                    {
                        _useLongNameAsKeyword = true;
                    }
                }
                Clear();
                foreach (string keyword in parsed.Keys)
                {
                    this[keyword] = parsed[keyword];
                }
            }
        }

        /// <summary>
        /// The keyword this builder writes for the option whose long name is given.
        /// </summary>
        public string GetKeyword(string name)
        {
            ConnectionOptions option = FindOption(name);
            if (option == null)
            {
                throw new ArgumentException("Invalid keyword: " + name, "name");
            }
            return _useLongNameAsKeyword || option.ShortName == null ? option.Key : option.ShortName;
        }

        protected object GetPropertyValue(string key)
        {
            ConnectionOptions option = _options[key];
            object value;
            return base.TryGetValue(StoredKeyword(option.Key), out value) ? ToOptionType(option, value) : option.DefaultValue;
        }

        public override object this[string keyword]
        {
            get
            {
                ConnectionOptions option = FindOption(keyword);
                return option == null ? base[keyword] : GetPropertyValue(option.Key);
            }
            set
            {
                ConnectionOptions option = FindOption(keyword);
                if (option == null)
                {
                    base[keyword] = value;
                    return;
                }
                foreach (string name in new string[] { option.Key, option.ShortName, option.AltName })
                {
                    if (name != null)
                    {
                        base.Remove(name);
                    }
                }
                if (value != null)
                {
                    base[GetKeyword(option.Key)] = ToOptionType(option, value);
                }
            }
        }

        public override bool ContainsKey(string keyword)
        {
            return base.ContainsKey(StoredKeyword(keyword));
        }

        public override bool Remove(string keyword)
        {
            return base.Remove(StoredKeyword(keyword));
        }

        public override bool TryGetValue(string keyword, out object value)
        {
            return base.TryGetValue(StoredKeyword(keyword), out value);
        }

        /// <summary>
        /// The keyword under which the option is kept, whichever of its names is given; any other
        /// keyword as it is.
        /// </summary>
        private string StoredKeyword(string keyword)
        {
            ConnectionOptions option = FindOption(keyword);
            if (option != null)
            {
                foreach (string name in new string[] { option.Key, option.ShortName, option.AltName })
                {
                    if (name != null && base.ContainsKey(name))
                    {
                        return name;
                    }
                }
            }
            return keyword;
        }

        private static object ToOptionType(ConnectionOptions option, object value)
        {
            return option.Type == ConnectionOptionType.Int32 ? (object)Convert.ToInt32(value, CultureInfo.InvariantCulture) : value;
        }

        private ConnectionOptions FindOption(string keyword)
        {
            foreach (ConnectionOptions option in _options.Values)
            {
                if (option.HasName(keyword))
                {
                    return option;
                }
            }
            return null;
        }
    }
}
