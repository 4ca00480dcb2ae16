/*
 * A message properties repository that takes the bean repository for MessagePropsRepositoryDB from
 * the factory and makes it the inherited primaryRepos.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
	internal class SAMessagePropsRepository: MessagePropsRepository
	{
		private BeanRepository msgPropsRepos;

		public SAMessagePropsRepository(BeanRepositoryFactory factory) : base()
		{
			msgPropsRepos = factory.GetBeanRepository(typeof(MessagePropsRepositoryDB));
			primaryRepos = msgPropsRepos;
		}
	}
}
