/*
 * Wraps a double in a reference type, so a variable holding one can be null, while conversions,
 * equality, ordering and hashing pass through to the wrapped value.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableDouble : IComparable
    {
        private double wrap;

        public NullableDouble(double val)
        {
            wrap = val;
        }

        /// <summary>
        /// A null argument throws NullReferenceException when wrap is read.
        /// </summary>
        public static explicit operator double(NullableDouble o)
        {
            return o.wrap;
        }

        public static implicit operator NullableDouble(double o)
        {
            return new NullableDouble(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableDouble)
            {
                // double.Equals counts two NaN values as equal, unlike the == operator.
                return wrap.Equals(((NullableDouble)o).wrap);
            }
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableDouble)
            {
                // NaN sorts below every other double, including negative infinity.
                return wrap.CompareTo(((NullableDouble)o).wrap);
            }
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
