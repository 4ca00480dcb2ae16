namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// A row object: its column values by column name.
    /// </summary>
    interface BaseObj
    {
        object GetVal(string key);
        void SetVal(string key, object val);
    }

    interface BaseMessageObject
    {
        string MsgId { get; set; }
    }
}
