/*
 * Wraps a decimal in a reference type, so a variable holding one can be null, while equality,
 * ordering, hashing and text all come from the wrapped value.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableDecimal : IComparable
    {
        private decimal wrap;

        public NullableDecimal(Decimal val)
        {
            wrap = val;
        }

        /// <summary>
        /// Reading wrap from a null argument throws NullReferenceException.
        /// </summary>
        public static explicit operator Decimal(NullableDecimal o)
        {
            return o.wrap;
        }

        public static implicit operator NullableDecimal(Decimal o)
        {
            return new NullableDecimal(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableDecimal)
            {
                return wrap.Equals(((NullableDecimal)o).wrap);
            }
            // A boxed decimal with the same value also counts as equal, and any other type gives
            // false.
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableDecimal)
            {
                return wrap.CompareTo(((NullableDecimal)o).wrap);
            }
            // Null gives 1, and a non-decimal object makes decimal.CompareTo throw
            // ArgumentException.
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
