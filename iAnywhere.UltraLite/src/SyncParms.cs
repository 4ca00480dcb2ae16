namespace iAnywhere.UltraLite
{
	using System;

	/// <summary>
	/// The parameters of a synchronization (<see cref="Connection.SyncParms"/>): the user
	/// name that identifies this database to the synchronization server, and the publications
	/// to synchronize as a mask of <see cref="DatabaseSchema.GetPublicationSchema"/> masks, or
	/// <see cref="PublicationSchema.SYNC_ALL_DB"/> or <see cref="PublicationSchema.SYNC_ALL_PUBS"/>.
	/// </summary>
	public class SyncParms
	{
		private string _userName;
		private int _publicationMask = PublicationSchema.SYNC_ALL_DB;

		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		public int PublicationMask
		{
			get { return _publicationMask; }
			set { _publicationMask = value; }
		}
	}
}
