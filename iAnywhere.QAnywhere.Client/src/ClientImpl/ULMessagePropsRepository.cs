/*
 * A message properties repository backed by the no-sync message-properties bean repository, which
 * the factory supplies and which becomes the inherited primaryRepos.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
	internal class ULMessagePropsRepository : MessagePropsRepository
	{
		private BeanRepository msgPropsRepos;

		public ULMessagePropsRepository(BeanRepositoryFactory factory) : base()
		{
            // never synchronize					 
			msgPropsRepos = factory.GetBeanRepository(typeof(MessagePropsNoSyncRepositoryDB));
			primaryRepos = msgPropsRepos;
		}
	}
}
