namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Numbering starts at 1, so a zero value matches no event type.
    /// </summary>
    enum ChangeEventType
    {
        ADD = 1,
        UPDATE = 2,
        UPDATE_FILTER = 3,
        UPSERT = 4,
        REMOVE = 5,
        REMOVE_FILTER = 6
    }

    delegate void ChangeListener(ChangeEvent evt);

    /// <summary>
    /// A change a repository makes: its type and the object or filter it was made with.
    /// </summary>
    class ChangeEvent
    {
        public ChangeEvent(ChangeEventType type, object source)
        {
            Type = type;
            Source = source;
        }

        public ChangeEventType Type { get; private set; }

        public object Source { get; private set; }
    }
}
