namespace iAnywhere.UltraLite
{
	using System;

	/// <summary>
	/// The error an UltraLite call raises: its <see cref="SQLCode"/> and up to three parameters
	/// that name what failed (a column, a table, a type).
	/// </summary>
	public class SQLException : Exception
	{
		private SQLCode _code;

		public SQLException(SQLCode code) : this(code, null, null, null) { }

		public SQLException(SQLCode code, string p1) : this(code, p1, null, null) { }

		public SQLException(SQLCode code, string p1, string p2, string p3)
			: base(Describe(code, p1, p2, p3))
		{
			_code = code;
		}

		public SQLCode ErrorCode { get { return _code; } }

		private static string Describe(SQLCode code, string p1, string p2, string p3)
		{
			string parms = String.Join(", ", Array.FindAll(new string[] { p1, p2, p3 }, p => p != null));
			return parms.Length > 0 ? code + " (" + parms + ")" : code.ToString();
		}
	}
}
