namespace iAnywhere.QAnywhere.ClientImpl
{
    using System;
    using System.Collections;
    using iAnywhere.Data.UltraLite;
    using iAnywhere.QAnywhere.Resources;

    /// <summary>
    /// UltraLite implementation of the GlobalPropsRepository.
    /// </summary>
    internal class ULGlobalPropsRepository : GlobalPropsRepository
    {
        private BeanRepository globalPropRepos;

        //-------------
        // Constructors
        //-------------

        /// <summary>
        /// Constructor for performing global property operations.
        /// </summary>
        /// <param name="factory"> the BeanRepositoryFactory to use</param>
        public ULGlobalPropsRepository(BeanRepositoryFactory factory)
            : base()
        {
            // Every global property operation goes through this repository, and it is also handed
            // to the base class as its primary repository, so the base Add, Update and Upsert
            // calls act on the same table.
            globalPropRepos = factory.GetBeanRepository(typeof(GlobalPropsNoSyncRepositoryDB));
            primaryRepos = globalPropRepos;
        }

        /// <summary>
        /// Get all the global property names.
        /// </summary>
        /// <returns>the global property names</returns>
        public override System.Collections.IEnumerator GetNames(BeanRepositoryTransaction trans)
        {
            // Passing null filter and null key values asks for the Name column of every row. The
            // boolean argument is passed through as true.
            return globalPropRepos.GetValues("Name", null, null, true, trans);
        }

        /// <summary>
        /// Get the global property with the specified name.
        /// </summary>
        /// <returns>the global property</returns>
        public override GlobalPropertyObject Get(string propName, BeanRepositoryTransaction trans)
        {
            // Looks up by the Name key, sorted by Client ascending, so when several rows share a
            // name the first row in that order is returned.
            FilterByKeys filter = new FilterByKeys(new string[] { "Name" },
                                                   new string[] { "Client ASC" });

            return (GlobalPropertyObject)globalPropRepos.GetFirstByFilter(filter,
                                                                          new string[] { propName },
                                                                          trans);
        }

        /// <summary>
        /// Add a global property to the repository.
        /// </summary>
        /// <param name="reposObject">the global property to add</param>
        public override void Add(object reposObject, BeanRepositoryTransaction trans)
        {
            ((GlobalPropertyObject)reposObject).Last_Modified = getNextStoredProgress(trans);

            // Last_Modified has to be stamped before the base insert so that the stored row
            // carries the new progress value.
            base.Add(reposObject, trans);
        }

        /// <summary>
        /// Update the global property in the repository to have the value contained in property. This
        /// method does not change the global property's name.
        /// </summary>
        /// <param name="reposObject">the global property containing the new value</param>
        public override void Update(object reposObject, BeanRepositoryTransaction trans)
        {
            ((GlobalPropertyObject)reposObject).Last_Modified = getNextStoredProgress(trans);

            base.Update(reposObject, trans);
        }

        /// <summary>
        /// Either update, if existing, or else create the supplied global property.
        /// </summary>
        /// <param name="reposObject">the global property</param>
        public override void Upsert(object reposObject, BeanRepositoryTransaction trans)
        {
            ((GlobalPropertyObject)reposObject).Last_Modified = getNextStoredProgress(trans);

            base.Upsert(reposObject, trans);
        }

        /// <summary>
        /// Remove the global property with the specified name from the repository.
        /// </summary>
        /// <param name="propName">name of the global property to remove</param>
        public override void Remove(string propName, BeanRepositoryTransaction trans)
        {
            // Only Name is filled in, because removal matches on the key. The other fields of this
            // placeholder object are left at their defaults.
            GlobalPropertyObject propertyObj = new GlobalPropertyObject();
            propertyObj.Name = propName;
            globalPropRepos.Remove(propertyObj, trans);
        }

        //---------------
        // Helper Methods
        //---------------

        private long getNextStoredProgress(BeanRepositoryTransaction trans)
        {
            // The progress counter is itself kept as a global property. A new stamp is one more
            // than the stored end progress, so rows written after it sort after it.
            GlobalPropertyObject storedEndProp = this.Get("ias_Stored_End_Progress", trans);

            try
            {
                // The value is parsed as a double and then truncated before the increment. For
                // example "41.9" gives 41 and then 42. A value that is not a number falls back to
                // 1.
                double num = Double.Parse(storedEndProp.Value);
                return (((long)num) + 1);
            }
            catch (FormatException)
            {
                return 1;
            }
        }
    }
}
