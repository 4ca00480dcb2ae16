namespace iAnywhere.UltraLite
{
	/**
	 * This interface is implemented by users who want to be notified when the MobiLink Relay Server syncs with MobiLink server
	 * outside of a synchronize call.
	 */
	public interface ServerSyncListener
	{
		/** Called when a MobiLink Relay Server operation has been invoked within MobiLink. */
		void ServerSyncInvoked(string messageName);
	}
}
