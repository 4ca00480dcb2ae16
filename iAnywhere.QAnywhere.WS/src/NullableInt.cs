/*
 * Puts an int inside a reference type so a variable of it can be null, and forwards conversion,
 * equality, ordering, hashing and ToString to that int.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableInt : IComparable
    {
        private int wrap;

        public NullableInt(int val)
        {
            wrap = val;
        }

        /// <summary>
        /// Reading wrap from a null argument throws NullReferenceException.
        /// </summary>
        public static explicit operator int(NullableInt o)
        {
            return o.wrap;
        }

        public static implicit operator NullableInt(int o)
        {
            return new NullableInt(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableInt)
            {
                return wrap.Equals(((NullableInt)o).wrap);
            }
            // A boxed int 5 matches a wrapper of 5, but a boxed long 5 does not.
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableInt)
            {
                return wrap.CompareTo(((NullableInt)o).wrap);
            }
            // Null returns 1, and any non-int object throws ArgumentException.
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
