/*
 * Maps connection-string keywords to option records that carry a canonical short name and a
 * default value. Add stores each synonym of a group under one shared record. Lookups lower-case
 * the keyword before searching, so a key is found only if it was registered in lower case.
 */
using System.Collections.Generic;

namespace iAnywhere.Data.UltraLite
{
	internal struct ULConnOption
	{
		public string ShortName;
		public string DefaultValue;

		public ULConnOption(string sname, string defaultVal)
		{
			this.ShortName = sname;
			this.DefaultValue = defaultVal;
		}
	}

	internal class ULConnOptions
	{
        Dictionary<string, ULConnOption> _connOptions;

		public ULConnOptions()
		{
			Init(new Dictionary<string, ULConnOption>());
		}

		public ULConnOptions(Dictionary<string, ULConnOption> opts)
		{
			Init(opts);
		}

		void Init(Dictionary<string, ULConnOption> opts)
		{
			_connOptions = opts;
		}

		/// <summary>
		/// Two nulls count as equal and exactly one null as unequal. Otherwise the first value's
		/// Equals decides.
		/// </summary>
		public static bool EquivalentVals(object val1, object val2)
		{
			if (val1 == null && val2 != null || val1 != null && val2 == null)
				return false;

			if (val1 == val2)
				return true;

			return val1.Equals(val2);
		}

		internal void CheckArgumentNull(object value, string argName)
		{
			if (null == value)
				throw new System.ArgumentNullException(argName);
		}

		public bool TryGetShortName(string keyword, out string shortName)
		{
			ULConnOption opt;
			if (TryGetOption(keyword, out opt))
			{
				shortName = opt.ShortName;
				return true;
			}
			else
			{
				shortName = "";
				return false;
			}
		}

		public bool TryGetOption(string keyword, out ULConnOption opt)
		{
			CheckArgumentNull(keyword, "keyword");
			string kw = keyword.ToLower();

			return _connOptions.TryGetValue(kw, out opt);
		}

		public void Add(string[] recognizedKeys, string defaultVal)
		{
			// The first key becomes the short name: { "pwd", "password" } stores one record with
			// short name "pwd" under both keys.
			ULConnOption all = new ULConnOption(recognizedKeys[0], defaultVal);
			foreach (string kw in recognizedKeys)
			{
				_connOptions[kw] = all;
			}
		}
	}
}
