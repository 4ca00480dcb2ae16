/*
 * Builds and parses UltraLite connection strings on top of DbConnectionStringBuilder, and accepts
 * several synonyms for each keyword. A static ULConnOptions table, filled once by the static
 * constructor, resolves any synonym in any letter case to the first name of its group, and only
 * those short names are used as keys in the base collection. Writes go through setItem, which
 * trims the value, passes it through ULConnectionParms.Check with a caller name, and stores an
 * empty result as null. Unknown keywords throw KeyNotFoundException from the indexer and setItem,
 * while ContainsKey, Remove, TryGetValue and GetShortName report them as false or null.
 */
using System.Data.Common;
using System.ComponentModel;

namespace iAnywhere.Data.UltraLite
{
    public sealed class ULConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// The first entry of each group is the short name that is actually stored; the others are
		/// accepted synonyms, such as "user id" with its space.
		/// </summary>
		static string[] s_cacheSize = { "cache_size", "cachesize" };
		static string[] s_con = { "con", "connectionname" };
		static string[] s_ntFile = { "nt_file", "databaseondesktop" };
		static string[] s_ceFile = { "ce_file", "databaseonce" };
		static string[] s_dbKey = { "dbkey", "key", "databasekey" };
		static string[] s_dbn = { "dbn", "databasename" };
		static string[] s_pwd = { "pwd", "password" };
		static string[] s_uid = { "uid", "userid", "user id" };
		static string[] s_reserveSize = { "reserve_size", "reservesize" };
		static string[] s_start = { "start", "startline" };
		static string[] s_orderedts = { "ordered_table_scans", "orderedtablescans" };

        static ULConnOptions s_ConnOptions;
		// important to have this one last. it uses the static strings from the ones above.

        static ULConnectionStringBuilder()
		{
			s_ConnOptions = new ULConnOptions();

			s_ConnOptions.Add(s_cacheSize, null);
			s_ConnOptions.Add(s_con, null);
			s_ConnOptions.Add(s_ntFile, null);
			s_ConnOptions.Add(s_ceFile, null);
			s_ConnOptions.Add(s_dbKey, null);
			s_ConnOptions.Add(s_dbn, null);
			s_ConnOptions.Add(s_pwd, null);
			s_ConnOptions.Add(s_uid, null);
			s_ConnOptions.Add(s_reserveSize, null);
			s_ConnOptions.Add(s_start, null);
			s_ConnOptions.Add(s_orderedts, null);
		}

		/// <summary>
		/// base(false) selects the non-ODBC rules for quoting values when the string is composed.
		/// </summary>
		public ULConnectionStringBuilder() : base(false)
		{
			Init("");
		}

		public ULConnectionStringBuilder(string connectionString) : base(false)
		{
			Init(connectionString);
		}

		void Init(string connString)
		{
			// needed to have a resonable ordering.
			this[s_cacheSize[0]] = null;
			this[s_con[0]] = null;
			this[s_ceFile[0]] = null;
			this[s_ntFile[0]] = null;
			this[s_dbKey[0]] = null;
			this[s_dbn[0]] = null;
			this[s_pwd[0]] = null;
			this[s_uid[0]] = null;
			this[s_reserveSize[0]] = null;
			this[s_start[0]] = null;
			this[s_orderedts[0]] = null;

			this.ConnectionString = connString;
		}

		/// <summary>
		/// Resolves the keyword to its short name, then stores the checked value under it. For
		/// example, keyword "Password" with "  abc " is lowered to "password", resolves to "pwd",
		/// and stores Check("abc", callerName) there. callerName is used here only as the argument
		/// passed on to Check.
		/// </summary>
		void setItem(string keyword, string value, string callerName)
		{
			ULConnOption opt;
			if (s_ConnOptions.TryGetOption(keyword, out opt))
			{
				if (value != null)
				{
					value = ULConnectionParms.Check(value.Trim(), callerName);
					// NOTE: It would be better to check this when modifying collection
					// and fire events. But this class throws the exception at the time of
					// the call, so we have an ordering/historical problem.
					if (value.Length == 0)
						// NOTE: This means that what is going into the current
						// string differs from the current string if value = "", mostly
						// because "EquivalentTo" is used elsewhere to check to see if
						// connection strings are equivalent.
						value = null;
				}

				// Because values are stored under the short name, every synonym of one option
				// reads and writes the same entry.
				base[opt.ShortName] = value;
			}
			else
			{
				throw new System.Collections.Generic.KeyNotFoundException();
			}
		}

        #region OVERRIDES
        /// <summary>
        /// Reading a known keyword that has no entry yields null instead of throwing; only
        /// unrecognised keywords throw.
        /// </summary>
        public override object this[string keyword]
		{
			get
			{
				string shortName;
				if (s_ConnOptions.TryGetShortName(keyword, out shortName))
				{
					if (base.ContainsKey(shortName))
						return base[shortName];
					else
						return null;
				}
				else
				{
					throw new System.Collections.Generic.KeyNotFoundException();
				}
			}

			// Non-null values are stored in their ToString form, and the keyword itself is passed
			// as the caller name for Check.
			set
			{
				if (null != value)
					setItem(keyword, value.ToString(), keyword);
				else
					setItem(keyword, null, keyword);				
			}
		}

		/// <summary>
		/// Any synonym works here and in Remove; ContainsKey("password") checks the "pwd" entry.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			string shortName;
			return s_ConnOptions.TryGetShortName(keyword, out shortName) && base.ContainsKey(shortName);
		}

		public override bool Remove(string keyword)
		{
			string shortName;
			return s_ConnOptions.TryGetShortName(keyword, out shortName) && base.Remove(shortName);
		}
		#endregion OVERRIDES

		#region PROPERTIES
		/// <summary>
		/// Reads go through the indexer, so an unset option returns null. Writes pass the
		/// property's own name to setItem as the caller name.
		/// </summary>
		[Category("Advanced"),
		 DisplayName("CacheSize"),
		 RefreshProperties(RefreshProperties.All)]
		public string CacheSize
		{
			get { return (string)this[s_cacheSize[0]]; }
			set { this.setItem(s_cacheSize[0], value, "CacheSize"); }
		}

		[Category("Advanced"),
		 DisplayName("ConnectionName"),
		 RefreshProperties(RefreshProperties.All)]
		public string ConnectionName
		{
			get { return (string)this[s_con[0]]; }
			set { this.setItem(s_con[0], value, "ConnectionName"); }
		}

		[Category("Identification"),
		 DisplayName("DatabaseOnDesktop"),
		 RefreshProperties(RefreshProperties.All)]
		public string DatabaseOnDesktop
		{
			get { return (string)this[s_ntFile[0]]; }
			set { this.setItem(s_ntFile[0], value, "DatabaseOnDesktop"); }
		}

		[Category("Identification"),
		 DisplayName("DatabaseOnDevice"),
		 RefreshProperties(RefreshProperties.All)]
		public string DatabaseOnDevice
		{
			get { return (string)this[s_ceFile[0]]; }
			set { this.setItem(s_ceFile[0], value, "DatabaseOnDevice"); }
		}

		[Category("Advanced"),
		 DisplayName("DatabaseKey"),
		 RefreshProperties(RefreshProperties.All)]
		public string DatabaseKey
		{
			get { return (string)this[s_dbKey[0]]; }
			set { this.setItem(s_dbKey[0], value, "DatabaseKey"); }
		}

		[Category("Advanced"),
		 DisplayName("DatabaseName"),
		 RefreshProperties(RefreshProperties.All)]
		public string DatabaseName
		{
			get { return (string)this[s_dbn[0]]; }
			set { this.setItem(s_dbn[0], value, "DatabaseName"); }
		}

		[Category("Identification"),
		 DisplayName("UserID"),
		 RefreshProperties(RefreshProperties.All)]
		public string UserID
		{
			get { return (string)this[s_uid[0]]; }
			set { this.setItem(s_uid[0], value, "UserID"); }
		}

		[Category("Identification"),
		 DisplayName("Password"),
		 RefreshProperties(RefreshProperties.All)]
		public string Password
		{
			get { return (string)this[s_pwd[0]]; }
			set { this.setItem(s_pwd[0], value, "Password"); }
		}

		[Category("Advanced"),
		 DisplayName("ReserveSize"),
		 RefreshProperties(RefreshProperties.All)]
		public string ReserveSize
		{
			get { return (string)this[s_reserveSize[0]]; }
			set { this.setItem(s_reserveSize[0], value, "ReserveSize"); }
		}

		[Category("Advanced"),
		 DisplayName("StartLine"),
		 RefreshProperties(RefreshProperties.All)]
		public string StartLine
		{
			get { return (string)this[s_start[0]]; }
			set { this.setItem(s_start[0], value, "StartLine"); }
		}

		[Category("Advanced"),
		 DisplayName("OrderedTableScans"),
		 RefreshProperties(RefreshProperties.All)]
		public string OrderedTableScans
		{
			get { return (string)this[s_orderedts[0]]; }
			set { this.setItem(s_orderedts[0], value, "OrderedTableScans"); }
		}
		#endregion
		#region NEWMETHODS
		/// <summary>
		/// Equal counts are checked first. Then every key of this builder is compared through the
		/// other builder's indexer, which resolves names the same way. A builder of any other type
		/// is never equivalent, even when its entries match. A value set through the Password
		/// property and one set through the "password" keyword both land under "pwd", so they
		/// compare alike.
		/// </summary>
		public override bool EquivalentTo(DbConnectionStringBuilder connectionStringBuilder)
		{
			if (this.Count != connectionStringBuilder.Count)
				return false;

			if (!(connectionStringBuilder is ULConnectionStringBuilder))
				return false;

			ULConnectionStringBuilder other = (ULConnectionStringBuilder)connectionStringBuilder;
			foreach (string key in this.Keys)
			{
				if (!ULConnOptions.EquivalentVals(other[key], this[key]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Unrecognised keywords return false with value null instead of throwing. Known ones read
		/// the base entry under the short name.
		/// </summary>
		public override bool TryGetValue(string keyword, out object value)
		{
			string shortName;
			if (s_ConnOptions.TryGetShortName(keyword, out shortName))
				return base.TryGetValue(shortName, out value);
			else
			{
				value = null;
				return false;
			}
		}

		// Want to encapsulate changes in which key use which keyword.
		// although may want public API to give users some guidance on
		// keywords to use.
		public static string GetShortName(string keyword)
		{
			// For example, "User ID" lower-cases to "user id" and returns "uid"; an unknown
			// keyword returns null.
			string shortName;
			if (s_ConnOptions.TryGetShortName(keyword, out shortName))
				return shortName;
			else
				return null;
		}

		#endregion NEWMETHODS
	}
}
