using System;

namespace iAnywhere.UltraLite
{
	/** This interface is implemented by users who want to know actions are made during a UltraLite synchronization. */
	[CLSCompliant(false)]
	public interface SyncProgressListener
	{
	   /** Called on a regular basis by the database while a synchronization is happening. */
      bool SyncProgressed( SyncProgressData data );
	}
}
