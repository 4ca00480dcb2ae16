/*
 * A history repository that records each added object by upserting it into the HistoryRepositoryDB
 * bean repository, which is also primaryRepos. Adding an existing record therefore updates it
 * instead of inserting a second row.
 */
using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
	internal class ULHistoryRepository : HistoryRepository
	{
		private BeanRepository historyRepos;

		public ULHistoryRepository(BeanRepositoryFactory factory) : base()
		{
			historyRepos = factory.GetBeanRepository(typeof(HistoryRepositoryDB));
			primaryRepos = historyRepos;
		}
		public override void Add(Object reposObj, BeanRepositoryTransaction trans)
		{
			this.historyRepos.Upsert(reposObj, trans);
		}
	}

}
