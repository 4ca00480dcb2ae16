/*
 * Holds XML schema values as objects: PositiveInteger and NonNegativeInteger parse text into a
 * decimal and print it back, while NullableBool puts a bool in a reference type so a missing value
 * can be null, with equality, ordering and hashing passed to the wrapped bool.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
	public class PositiveInteger
	{
		private decimal _value;
		public PositiveInteger(String value)
		{
			// Parses with the current culture; non-numeric text throws FormatException, and a null
			// string gives 0.
			_value = Convert.ToDecimal(value);
		}

		public decimal Value 
		{
			get 
			{
				return _value;
			}
			set 
			{
				_value = value;
			}
		}

		public override String ToString()
		{
			return _value.ToString();
		}
	}

	public class NonNegativeInteger
	{
		private decimal _value;
		public NonNegativeInteger(String value)
		{
			_value = Convert.ToDecimal(value);
		}

		public decimal Value 
		{
			get 
			{
				return _value;
			}
			set 
			{
				_value = value;
			}
		}

		public override String ToString()
		{
			return _value.ToString();
		}
	}

	public class NullableBool : System.IComparable
	{
		private bool wrap;
		public NullableBool(bool val)
		{
			wrap = val;
		}
		/// <summary>
		/// A null operand throws NullReferenceException.
		/// </summary>
		public static explicit operator bool(NullableBool o)
		{
			return o.wrap;
		}
		public static implicit operator NullableBool(bool o)
		{
			return new NullableBool(o);
		}
		public override String ToString()
		{
			return wrap.ToString();
		}
		public override bool Equals(System.Object o)
		{
			// Compares against either another wrapper or a raw object, so Equals(true) is true
			// when the wrapped value is true.
			if(o is NullableBool)
				return wrap.Equals(((NullableBool)o).wrap);
			else
				return wrap.Equals(o);
		}
		public int CompareTo(System.Object o)
		{
			if(o is NullableBool)
				return wrap.CompareTo(((NullableBool)o).wrap);
			else
				return wrap.CompareTo(o);
		}
		public override int GetHashCode()
		{
			return wrap.GetHashCode();
		}
	}
}
