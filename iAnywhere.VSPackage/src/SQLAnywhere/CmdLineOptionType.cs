namespace iAnywhere.VSPackage.SQLAnywhere
{
    /// <summary>
    /// The kind of value an option takes: none (a switch), one token, or the tokens up to the
    /// next option.
    /// </summary>
    internal enum CmdLineOptionType
    {
        Bool,
        String,
        StringArray
    }
}
