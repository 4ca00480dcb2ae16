namespace iAnywhere.QAnywhere.Client
{
	
	/// <summary>
	/// The "abstract factory" for creating QAnywhere managers.
	/// </summary>
	public abstract class QAManagerFactory
	{
		/// <summary>
		/// Static instance of this factory.
		/// </summary>
		private static QAManagerFactory instance = null;
		
		/// <summary>
		/// Retrieves the singleton instance of this factory.
		/// </summary>
		/// <remarks>
		/// This creation is not thread-safe, so if static initialization
		/// is not used then cross-thread synchronization must be used
		/// to make sure two separate instances are not created.
		/// </remarks>
		public static QAManagerFactory Instance
		{
			// Never returns null: the first call fills the field before returning it.
			get
			{
				// This code is not thread safe.
				if (instance == null)
				{	
					// The field is private and assigned only here, so the built-in implementation
					// is the only factory this property ever hands out, and it is created on first
					// access rather than at type load.
					instance = new iAnywhere.QAnywhere.ClientImpl.QAManagerFactoryImpl();
				}
				// Once set, the same object comes back on every later call, so managers created
				// through separate lookups come from one factory.
				return instance;
			}
		}
		
		/// <summary>
		/// Create an QAManager instance using an initialization
		/// file.
		/// </summary>
		/// <param name="iniFile">
		///	The initialization file name.
		/// </param>
		public abstract QAManager CreateQAManager(System.String iniFile);

		/// <summary>
		/// Create an QAManager instance using a hash table.
		/// </summary>
		/// <param name="properties">
		/// The hash table of all of the QAnywhere configuration properties.
		/// </param>
		public abstract QAManager CreateQAManager(System.Collections.Hashtable properties);
		
		/// <summary>
		/// Create an QAManager instance with compiled defaults.
		/// </summary>
		public abstract QAManager CreateQAManager();

		/// <summary>
		/// Create an QATransactionalManager instance using an initialization file.
		/// </summary>
		/// <param name="iniFile">
		///	The initialization file name.
		/// </param>
		public abstract QATransactionalManager CreateQATransactionalManager(System.String iniFile);
		
		/// <summary>
		/// Create an QATransactionalManager instance using a hash table.
		/// </summary>
		/// <param name="properties">
		/// The hash table of all of the QAnywhere configuration properties.
		/// </param>
		public abstract QATransactionalManager CreateQATransactionalManager(System.Collections.Hashtable properties);
		
		/// <summary>
		/// Create an QATransactionalManager instance with compiled defaults.
		/// </summary>
		public abstract QATransactionalManager CreateQATransactionalManager();
	}
}
