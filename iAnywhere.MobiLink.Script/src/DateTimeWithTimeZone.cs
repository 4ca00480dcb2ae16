using System;
using System.Text.RegularExpressions;

namespace iAnywhere.MobiLink.Script
{

	/// <summary>
	/// Encapsulates a DateTime with an associated time zone.
	/// </summary>
    public sealed class DateTimeWithTimeZone
	{
		private DateTime _date_time;
		private int _tz_hour;
		private int _tz_minute;

		/// <summary>
		/// Makes a new DateTimeWithTimeZone instance.
		/// </summary>
		/// <param name="year">Year.</param>
		/// <param name="month">Month.</param>
		/// <param name="day">Day.</param>
		/// <param name="hour">Hour.</param>
		/// <param name="minute">Minute.</param>
		/// <param name="second">Second.</param>
		/// <param name="millisecond">Millisecond.</param>
		/// <param name="tz_hour">Time zone hour offset.</param>
		/// <param name="tz_minute">Time zone minute offset.</param>
		/// <exception cref="ArgumentOutOfRangeException">If time zone information is out of range.</exception>
		public DateTimeWithTimeZone( int year, int month, int day, int hour, int minute, int second, int millisecond, int tz_hour, int tz_minute ) {

			// The kind is UTC only for a zero offset, and any other offset gives Unspecified, so
			// the DateTime never moves with the local clock.
			DateTime = new DateTime( year, month, day, hour, minute, second, millisecond, tz_hour == 0 && tz_minute == 0 ? DateTimeKind.Utc : DateTimeKind.Unspecified );
			// The hour must be set before the minute, because the minute check reads the stored
			// hour.
			TimeZoneHour = tz_hour;
			TimeZoneMinute = tz_minute;
		}

		/// <summary>
		/// Makes a new DateTimeWithTimeZone instance
		/// </summary>
		/// <param name="dt">A DateTime object.</param>
		/// <param name="tz_hour">Time zone hour offset.</param>
		/// <param name="tz_minute">Time zone minute offset.</param>
		/// <exception cref="ArgumentOutOfRangeException">If time zone information is out of range.</exception>
		public DateTimeWithTimeZone( DateTime dt, int tz_hour, int tz_minute ) :
			this( dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond, tz_hour, tz_minute ) {

		}


		/// <summary>
		/// Makes a new DateTimeWithTimeZone instance.
		/// </summary>
		/// <param name="dt">A DateTime object</param>
		/// <exception cref="ArgumentOutOfRangeException">If time zone information is out of range.</exception>
		public DateTimeWithTimeZone( DateTime dt ) :
			this( dt, 0, 0 ) {

		}

		/// <summary>
		/// Parses datetime with timezone from string.
		/// </summary>
		/// <param name="val">A string to parse.</param>
		/// <returns>A new DateTimeWithTimeZone instance parsed from the string.</returns>
		public static DateTimeWithTimeZone Parse( string val ) {

			// The group numbers used below depend on this pattern: 8 holds the fraction digits, 10
			// the sign, 11 and 12 the offset. The '.' matches any character, and with no anchors
			// the match may begin anywhere in the string.
			Regex r = new Regex( @"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})(.(\d+))?(?: |$)(([-+])?(\d{2}):(\d{2}))?" );
			Match m = r.Match( val );

			if( m.Success ) {
				int year = int.Parse( m.Groups[1].Value );
				int month = int.Parse( m.Groups[2].Value);
				int day = int.Parse( m.Groups[3].Value );
				int hour = int.Parse( m.Groups[4].Value );
				int minute = int.Parse( m.Groups[5].Value );
				int second = int.Parse( m.Groups[6].Value );
				int ms = m.Groups[8].Value == "" ? 0 : int.Parse( m.Groups[8].Value );

				// A missing offset gives +00:00, so the value ends up with the Utc kind.
				string tz = m.Groups[10].Value;
				int tz_hour = m.Groups[11].Value == "" ? 0 : int.Parse( m.Groups[11].Value );
				int tz_minute = m.Groups[12].Value == "" ? 0 : int.Parse( m.Groups[12].Value );
				if( tz == "-" ) {
					// Only the hour is negated: "-05:30" gives -5 and +30, which the minute check
					// accepts because the hour is not positive.
					tz_hour *= -1;
				}

				// The fraction is scaled to three digits: ".5" gives 500, ".123456" gives 123.
				int subsecond_digits = m.Groups[8].Value.Length;
				for( int ii = 0; ii < subsecond_digits - 3; ii++ ) {
					ms /= 10;
				}
				for( int ii = subsecond_digits; ii < 3; ii++ ) {
					ms *= 10;
				}
				
				return new DateTimeWithTimeZone( year, month, day, hour, minute, second, ms, tz_hour, tz_minute );
			} else {
				throw new FormatException();
			}
		}

		/// <summary>
		/// Gets the DateTime object.
		/// </summary>
		public DateTime DateTime
		{
			get
			{
				return _date_time;
			}
			private set
			{
				_date_time = value;
			}
		}

		/// <summary>
		/// Gets the time zone hour offset.
		/// </summary>
		public int TimeZoneHour
		{
			get
			{
				return _tz_hour;
			}
			private set
			{
				// The hour offset must lie from -12 to +14 inclusive.
				if( value < -12 || value > 14 ) {
					throw new ArgumentOutOfRangeException();
				}

				_tz_hour = value;
			}
		}

		/// <summary>
		/// Gets the time zone minute offset.
		/// </summary>
		public int TimeZoneMinute
		{
			get
			{
				return _tz_minute;
			}
			private set
			{
				// With a positive hour the minute must be 0 to 59; with a zero or negative hour it
				// may be -59 to 59, so -00:30 can be held.
				if( (_tz_hour > 0 && (value < 0 || value > 59)) || (_tz_hour <= 0 && (value < -59 || value > 59)) ) {
					throw new ArgumentOutOfRangeException();
				}

				_tz_minute = value;
			}
		}

		/// <summary>
		/// Gets the year of the DateTime.
		/// </summary>
		public int Year
		{
			get
			{
				return DateTime.Year;
			}
		}

		/// <summary>
		/// Gets the month of the DateTime.
		/// </summary>
		public int Month
		{
			get
			{
				return DateTime.Month;
			}
		}

		/// <summary>
		/// Gets the day of the DateTime.
		/// </summary>
		public int Day
		{
			get
			{
				return DateTime.Day;
			}
		}

		/// <summary>
		/// Gets the hour of the DateTime.
		/// </summary>
		public int Hour
		{
			get
			{
				return DateTime.Hour;
			}
		}

		/// <summary>
		/// Gets the minute of the DateTime.
		/// </summary>
		public int Minute
		{
			get
			{
				return DateTime.Minute;
			}
		}

		/// <summary>
		/// Gets the second of the DateTime.
		/// </summary>
		public int Second
		{
			get
			{
				return DateTime.Second;
			}
		}

		/// <summary>
		/// Gets the millisecond of the DateTime.
		/// </summary>
		public int Millisecond
		{
			get
			{
				return DateTime.Millisecond;
			}
		}

		/// <summary>
		/// Gets the string representation of the value.
		/// </summary>
		/// <returns>A string.</returns>
		public override string ToString()
		{
			return DateTime.ToString() + TimeZoneString();
		}

		/// <summary>
		/// Gets the string representation of the value in the specified format.
		/// </summary>
		/// <param name="format">A format string.</param>
		/// <returns>A string.</returns>
		public string ToString( string format )
		{
			return DateTime.ToString( format ) + TimeZoneString();
		}

		/// <summary>
		/// Gets the string representation of the value given the provided format information.
		/// </summary>
		/// <param name="provider">A format provider.</param>
		/// <returns>A string.</returns>
		public string ToString( IFormatProvider provider )
		{
			return DateTime.ToString( provider ) + TimeZoneString();
		}

		/// <summary>
		/// Gets the string representation of the value in the specified format given the provided format information.
		/// </summary>
		/// <param name="format">A format string.</param>
		/// <param name="provider">A format provider.</param>
		/// <returns>A string.</returns>
		public string ToString( string format, IFormatProvider provider )
		{
			return DateTime.ToString( format, provider ) + TimeZoneString();
		}

		/// <summary>
		/// The result looks like " +05:30" or " -03:00". The sign is '-' if either part is
		/// negative.
		/// </summary>
		private string TimeZoneString()
		{
			int abs_hour = Math.Abs(_tz_hour);
			int abs_min = Math.Abs(_tz_minute);

			return " " + ( _tz_hour < 0 || _tz_minute < 0 ? "-" : "+" ) + ( abs_hour < 10 ? "0" : "" ) + abs_hour + ":" +
			       ( abs_min < 10 ? "0" : "" ) + abs_min;
		}
	}
}
