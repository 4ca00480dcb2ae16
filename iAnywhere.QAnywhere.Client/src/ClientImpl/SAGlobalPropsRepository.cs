/*
 * Stores global properties by name in the bean repository the factory returns for
 * GlobalPropsRepositoryDB, which also becomes the inherited primaryRepos. Lookups and name
 * listings filter on the Name column. Removal builds a property object that carries only the name
 * and hands it to the base class's Remove.
 */
using System;
using System.Collections;

namespace iAnywhere.QAnywhere.ClientImpl
{

	internal class SAGlobalPropsRepository: GlobalPropsRepository
	{
		private BeanRepository globalPropRepos;

		public SAGlobalPropsRepository(BeanRepositoryFactory factory) : base()
		{
			globalPropRepos = factory.GetBeanRepository(typeof(GlobalPropsRepositoryDB));
			primaryRepos = globalPropRepos;
		}

		public override IEnumerator GetNames(BeanRepositoryTransaction trans)
		{
			return globalPropRepos.GetValues("Name", null, null, true, trans);
		}
		public override GlobalPropertyObject Get(String propName, BeanRepositoryTransaction trans)
		{
			// The filter keys on Name, with "Client ASC" as its second argument, and the first
			// matching row is returned.
			return (GlobalPropertyObject)globalPropRepos.GetFirstByFilter(new iAnywhere.QAnywhere.ClientImpl.FilterByKeys(new String[] {"Name"}, new String[] {"Client ASC"}), new Object[] {propName}, trans);
		}
		public override void Remove(String propName, BeanRepositoryTransaction trans)
		{
			GlobalPropertyObject propObj = new GlobalPropertyObject();
			propObj.Name = propName;
			base.Remove(propObj, trans);
		}
	}
}
