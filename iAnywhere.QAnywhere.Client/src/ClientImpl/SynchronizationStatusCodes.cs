namespace iAnywhere.QAnywhere.ClientImpl
{
    /**
     * This class is used internally by the DatabaseAgent to capture events.
     */
    enum SynchronizationStatusCodes
    {
        /// <summary>
        /// The values are bit flags and may be combined with bitwise OR.
        /// </summary>
        NONE = 0,
        TRIG_SEND_RECEIVE = 1,
        REPOS_CHG = 2,
        PUSH_NOTIFICATION = 4,
        STATUS_NOTIFICATION = 8,
        NETWORK_NOTIFICATION = 16,
        DELAYED = 32,
        SCHEDULED = 64,
        TRIG_SEND = 128,
        SERVER_UNREACHABLE = 256,
        /// <summary>
        /// MASK equals ALWAYS minus 1, which is 2047, so it covers every bit below ALWAYS (bits 0
        /// through 10) and excludes ALWAYS itself.
        /// </summary>
        ALWAYS = 2048,
        MASK = ALWAYS-1
	}
}
