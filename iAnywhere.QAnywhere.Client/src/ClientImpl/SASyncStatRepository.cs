/*
 * A sync-status repository over the SyncStatRepositoryDB bean repository, which also becomes
 * primaryRepos. Update passes the flag to a stored procedure through the inherited
 * CustomStatement, with or without a caller transaction. Get returns the first row, with no
 * filter, cast to SynchronizationStatusObject.
 */
using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
	internal class SASyncStatRepository : SyncStatRepository
	{
		private BeanRepository syncStatRepos;

		public SASyncStatRepository(BeanRepositoryFactory factory) : base()
		{
			syncStatRepos = factory.GetBeanRepository(typeof(SyncStatRepositoryDB));
			primaryRepos  = syncStatRepos;
		}

		public override void Update(int syncFlag, BeanRepositoryTransaction trans) 
		{
			Object[] paramz = new Object[] {syncFlag};
			this.CustomStatement("call ml_qa_user_group.ml_qa_update_sync_status( ? )", paramz, false, trans);
		}
		public override void Update(int syncFlag)
		{
			Object[] paramz = new Object[] {syncFlag};
			this.CustomStatement("call ml_qa_user_group.ml_qa_update_sync_status( ? )", paramz, false);
		}
		public override SynchronizationStatusObject Get()
		{
			return (SynchronizationStatusObject) syncStatRepos.GetFirstByFilter(null, null);
		}
		public override SynchronizationStatusObject Get(BeanRepositoryTransaction trans)
		{
			return (SynchronizationStatusObject) syncStatRepos.GetFirstByFilter(null, null, trans);
		}
	}
}
