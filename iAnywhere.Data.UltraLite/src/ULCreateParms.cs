/*
 * Collects options for creating an UltraLite database, each starting at a default constant.
 * ToString renders only the options that differ from their defaults, as ";keyword=value" pairs.
 * Integer setters range-check through Check(int, …) and throw ArgumentException before storing an
 * out-of-range value. Format-string setters trim, reject a leading quote or any semicolon, and
 * store blank as null. Boolean, enum and PageSize setters store what they are given.
 */
using System;
using System.Text;

namespace iAnywhere.Data.UltraLite
{
	public class ULCreateParms
	{
		/// <summary>
		/// Every field starts at its _d_ constant, so ToString on a new instance returns an empty
		/// string.
		/// </summary>
		public ULCreateParms()
		{
			_caseSensitive = _d_caseSensitive;
			_checksumLevel = _d_checksumLevel;
			_dateFormat = _d_dateFormat;
			_dateOrder = _d_dateOrder;
			_fips = _d_fips;
			_maxHashSize = _d_maxHashSize;
			_nearestCentury = _d_nearestCentury;
			_obfuscate = _d_obfuscate;
			_pageSize= _d_pageSize;
			_precision= _d_precision;
			_scale = _d_scale;
			_timeFormat = _d_timeFormat;
			_timestampFormat= _d_timestampFormat;
			_timestampIncrement = _d_timestampIncrement;
			_utf8Encoding = _d_utf8Encoding;
		}

		private bool _caseSensitive;
		private int _checksumLevel;
		private string _dateFormat;
		private ULDateOrder _dateOrder;
		private bool _fips;
		private int _maxHashSize;
		private int _nearestCentury;
		private bool _obfuscate;
		private Int32 _pageSize;
		private int _precision;
		private int _scale;
		private string _timeFormat;
		private string _timestampFormat;
		private int _timestampIncrement;
		private bool _utf8Encoding;

		//d: default
		const bool _d_caseSensitive=false;
		const int _d_checksumLevel=0;
		const string _d_dateFormat=null;
		const ULDateOrder _d_dateOrder=ULDateOrder.YMD;
		const bool _d_fips=false;
		const int _d_maxHashSize=8;
		const int _d_nearestCentury=50;
		const bool _d_obfuscate=false;
		/// <summary>
		/// Page size is held in bytes; ToString writes it divided by 1024 with a 'k' suffix, e.g.
		/// 8192 becomes "page_size=8k".
		/// </summary>
		const int _d_pageSize=4096;
		const int _d_precision=30;
		const int _d_scale=6;
		const string _d_timeFormat=null;
		const string _d_timestampFormat=null;
		const int _d_timestampIncrement=1;
		const bool _d_utf8Encoding=false;

		public bool CaseSensitive {
			set {
				_caseSensitive = value;
			}
			get {
				return _caseSensitive;
			}
		}

		public int ChecksumLevel {
			set {
				// Bounds are inclusive, 0 to 2. A value of 3 throws before the field is touched,
				// so the old value stays.
				Check(value, 0, 2, "ChecksumLevel");
				_checksumLevel = value;
			}
			get {
				return _checksumLevel;
			}
		}

		public string DateFormat {
			set {
				if(value != null) {
					// Trimmed first, so "  YYYY-MM-DD " is stored as "YYYY-MM-DD". A value that
					// trims to "" becomes null and is left out of ToString.
					value = Check(value.Trim(), "DateFormat");
				}
				if(value == null || value.Length == 0)
					_dateFormat = null;
				else
					_dateFormat = value;
			}
			get {
				return _dateFormat;
			}
		}

		[CLSCompliant(false)]
		public ULDateOrder DateOrder {
			set {
				_dateOrder = value;
			}
			get {
				return _dateOrder;
			}
		}

		public bool FIPS {
			set {
				_fips = value;
			}
			get {
				return _fips;
			}
		}

		public int MaxHashSize {
			set {
				Check(value, 0, 32, "MaxHashSize");
				_maxHashSize = value;
			}
			get {
				return _maxHashSize;
			}
		}

		public int NearestCentury {
			set {
				// Accepts 0 to 100 inclusive. The default of 50 is not written by ToString.
				Check(value, 0, 100, "NearestCentury");
				_nearestCentury = value;
			}
			get {
				return _nearestCentury;
			}
		}

		public bool Obfuscate {
			set {
				_obfuscate = value;
			}
			get {
				return _obfuscate;
			}
		}

		public int PageSize {
			set {
				_pageSize = value;
			}
			get {
				return _pageSize;
			}
		}

		public int Precision {
			set {
				// Precision must be 1 to 127, while Scale below allows 0 to 127.
				Check(value, 1, 127, "Precision");
				_precision = value;
			}
			get {
				return _precision;
			}
		}

		public int Scale {
			set {
				Check(value, 0, 127, "Scale");
				_scale = value;
			}
			get {
				return _scale;
			}
		}

		public string TimeFormat {
			set {
				if(value != null) {
					value = Check(value.Trim(), "TimeFormat");
				}
				if(value == null || value.Length == 0)
					_timeFormat = null;
				else
					_timeFormat = value;
			}
			get {
				return _timeFormat;
			}
		}

		public string TimestampFormat {
			set {
				if(value != null) {
					value = Check(value.Trim(), "TimestampFormat");
				}
				if(value == null || value.Length == 0)
					_timestampFormat = null;
				else
					_timestampFormat = value;
			}
			get {
				return _timestampFormat;
			}
		}

		public int TimestampIncrement {
			set {
				// Accepts 1 to 60000000 inclusive. Only values other than 1 appear in ToString.
				Check(value, 1, 60000000, "TimestampIncrement");
				_timestampIncrement = value;
			}
			get {
				return _timestampIncrement;
			}
		}

		public bool UTF8Encoding {
			set {
				_utf8Encoding = value;
			}
			get {
				return _utf8Encoding;
			}
		}
		

		/// <summary>
		/// Compares each field with its default and appends only the differences. CaseSensitive is
		/// written as "respect" or "ignore", booleans as 1 or 0, and DateOrder by its enum name.
		/// E.g. CaseSensitive true with Precision 40 gives ";case=respect;precision=40".
		/// </summary>
		public override string ToString()
		{
			StringBuilder	b = new StringBuilder(128);

			/*
			 * options with defaults
			 */
			if(_caseSensitive != _d_caseSensitive) {
				b.Append(";case=" + (_caseSensitive ? "respect" : "ignore"));
			}

			if(_checksumLevel != _d_checksumLevel) {
				b.Append(";checksum_level=").Append(_checksumLevel);
			}

			// The string defaults are null and the setters turn blank into null, so this line
			// writes the format exactly when a non-blank format has been set.
			if(_dateFormat != _d_dateFormat) {
				b.Append(";date_format=").Append(_dateFormat);
			}

			if(_dateOrder != _d_dateOrder) {
				b.Append(";date_order=").Append(_dateOrder.ToString());
			}

			if(_fips != _d_fips) {
				b.Append(";fips=").Append(_fips ? "1" : "0");
			}

			if(_maxHashSize != _d_maxHashSize) {
				b.Append(";max_hash_size=").Append(_maxHashSize);
			}

			if(_nearestCentury != _d_nearestCentury) {
				b.Append(";nearest_century=").Append(_nearestCentury);
			}

			if(_obfuscate != _d_obfuscate) {
				b.Append(";obfuscate=").Append(_obfuscate ? "1" : "0");
			}

			if(_pageSize != _d_pageSize) {
				b.Append(";page_size=").Append(_pageSize/1024).Append('k');
			}

			if(_precision != _d_precision) {
				b.Append(";precision=").Append(_precision);
			}

			if(_scale != _d_scale) {
				b.Append(";scale=").Append(_scale);
			}

			if(_timeFormat != _d_timeFormat) {
				b.Append(";time_format=").Append(_timeFormat);
			}

			if(_timestampFormat != _d_timestampFormat) {
				b.Append(";timestamp_format=").Append(_timestampFormat);
			}

			if(_timestampIncrement != _d_timestampIncrement) {
				b.Append(";timestamp_increment=").Append(_timestampIncrement);
			}

			if(_utf8Encoding != _d_utf8Encoding) {
				b.Append(";utf8_encoding=").Append(_utf8Encoding ? "1" : "0");
			}

			return b.ToString();
		}

		/// <summary>
		/// Inclusive range check shared by the integer setters. The message carries the value and
		/// property name, e.g. MaxHashSize 33 fails against 0..32.
		/// </summary>
		private void Check(int v, int minV, int maxV, string parmName)
		{
			if(v < minV || v > maxV) {
				throw new ArgumentException(ULRes.GetString(ULResID.IDS_UL_INVALID_CREATE_VAL
												  , v.ToString(), parmName)
										  , parmName);
			}
		}

		/// <summary>
		/// Rejects a value starting with ' or " and any value containing ';', because ToString
		/// inserts it unquoted. "YYYY-MM-DD" passes; "'YYYY" throws.
		/// </summary>
		private static string Check(string v, string parmName)
		{
			if(v != null && v.Length > 0) {
				if(v[0] == '\'' || v[0] == '"' || v.IndexOf(";") >= 0) {
					throw new ArgumentException(ULRes.GetString(ULResID.IDS_UL_INVALID_CREATE_VAL
													  , v, parmName)
											  , parmName);
				}
			}
			return v;
		}

	}
}
