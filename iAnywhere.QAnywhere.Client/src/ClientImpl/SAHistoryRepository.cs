/*
 * A history repository variant whose constructor ignores the factory and whose Add discards every
 * object.
 */
using System;

namespace iAnywhere.QAnywhere.ClientImpl
{

	internal class SAHistoryRepository: HistoryRepository
	{
		public SAHistoryRepository(BeanRepositoryFactory factory) : base()
		{
		}
		public override void Add(Object reposObj, BeanRepositoryTransaction trans)
		{
		}
	}
}
