namespace iAnywhere.Data.SQLAnywhere
{
    /// <summary>
    /// The type of an option's value; a value set as text is converted to it.
    /// </summary>
    public enum ConnectionOptionType
    {
        String,
        Int32
    }

    /// <summary>
    /// One option of a connection or link-option string: its property key (the long name), its
    /// short keyword, an alternative name, its type and its default value.
    /// </summary>
    public sealed class ConnectionOptions
    {
        public readonly string Key;
        public readonly string ShortName;
        public readonly string AltName;
        public readonly ConnectionOptionType Type;
        public readonly object DefaultValue;

        public ConnectionOptions(string key, string shortName, string altName, ConnectionOptionType type, object defaultValue)
        {
            Key = key;
            ShortName = shortName;
            AltName = altName;
            Type = type;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// True when the keyword is one of this option's names, in any case.
        /// </summary>
        internal bool HasName(string keyword)
        {
            return string.Equals(keyword, Key, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(keyword, ShortName, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(keyword, AltName, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
