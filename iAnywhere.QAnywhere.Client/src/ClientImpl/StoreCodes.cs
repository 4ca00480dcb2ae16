namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Values of the delivery table's Kind column; MULTI_MESSAGE_KIND marks the parts of a split
    /// message other than its last.
    /// </summary>
    enum MessageKindCodes
    {
        BINARY_KIND = 1,
        TEXT_KIND = 2,
        MULTI_MESSAGE_KIND = 16
    }

    /// <summary>
    /// Values of the delivery table's Status column (the selectors' ias_PendingState ...).
    /// </summary>
    enum MessageStatusCodes
    {
        PENDING_SEND = 1,
        CANCELLED = 40
    }

    enum QueuePriorities
    {
        ORDINARY_PRIORITY = 4
    }

    /// <summary>
    /// The listener kinds: QA_1 takes the message, QA_2 the manager and the message.
    /// </summary>
    enum ModelVersion
    {
        QA_1 = 1,
        QA_2 = 2
    }

    class SchemaNames
    {
        /// <summary>
        /// Messages in the order they are received: highest priority first, then as they were put.
        /// </summary>
        public static readonly string[] BASIC_ORDER_BY = { "Priority desc", "SeqNo" };
    }
}
