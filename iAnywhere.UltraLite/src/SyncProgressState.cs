namespace iAnywhere.UltraLite
{
	/**  An enumeration of synchronization states, which is useful in keeping track of 
	* the synchronization progress using the SyncProgressListener interface. 
	* @see SyncProgressListener 
	*/
	public enum SyncProgressState : short
	{
		/// <summary>
		/// The states take the values 0 to 15 in order, and STATE_LAST stays at 128 apart from
		/// them, so new states must not be inserted in the middle.
		/// </summary>
		STATE_STARTING,
		STATE_CONNECTING,
		STATE_SENDING_HEADER,
		STATE_SENDING_TABLE,
		STATE_SENDING_DATA,
		STATE_FINISHING_UPLOAD,
		STATE_RECEIVING_UPLOAD_ACK,
		STATE_RECEIVING_TABLE,
		STATE_RECEIVING_DATA,

		/// <summary>
		/// These states follow the receiving states.
		/// </summary>
		STATE_COMMITTING_DOWNLOAD,
		STATE_SENDING_DOWNLOAD_ACK,

		/// <summary>
		/// STATE_DONE, STATE_ERROR and STATE_CANCELLED are listed after disconnecting.
		/// </summary>
		STATE_DISCONNECTING,
		STATE_DONE,
		STATE_ERROR,
		STATE_ROLLING_BACK_DOWNLOAD,
		STATE_CANCELLED,
		STATE_LAST = 128
	}
}
