namespace iAnywhere.QAnywhere.ClientImpl
{
    /**
     * Defines message sync statuses.
     */
    enum MessageSyncStatusCodes
    {
        /** never set for this message */
        UNKNOWN = 0,

        /** message has been synchronized */
        SYNCHRONIZED = 1,

        /** message is local, does not need synchronized */
        LOCAL = 2,

        /** waiting for message to be synchronized */
        SYNCHRONIZE = 3
    }
}
