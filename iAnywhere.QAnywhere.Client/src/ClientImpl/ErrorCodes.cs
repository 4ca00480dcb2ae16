namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// INIT is pinned at 1000 and the later members count up from it implicitly, so inserting a
    /// member renumbers every code after it.
    /// </summary>
    enum ErrorCodes
    {
        NONE = 0,
        INIT = 1000,
        TERM,

        CLIENT_PROPS,

        // get prop errors
        NO_DEST,

        NYI,

        MSG_READONLY,
        PUT_MSG,
        GET_MSG,
        THREAD,

        MSGSTORE_CONN,

        // from agent errors
        BAD_PROP,
        LOG,
        EOF,
        BIG_MSG,
        NOT_INIT,

        QUEUE_DEPTH,
        QD_STOREID,
        QD_ALL,

        CANCEL_MSG,
        CANCEL_SENT,

        ACK_MSG,

        // we must detect an open from a message producer
        // or publisher; otherwise opening a non-existant
        // queue causes unconfirmed messages from this
        // session until we shutdown
        NOT_OPEN,
        ALREADY_OPEN,

        SELECTOR_SYN,

        INVALID_DATE,

        MAX_THREADS,

        GET_PROP,
        SET_PROP,
        REOPEN
    }
}
