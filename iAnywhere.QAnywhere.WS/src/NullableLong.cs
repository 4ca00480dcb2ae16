/*
 * Wraps a long in a reference type, so a variable holding one can be null, with equality,
 * ordering, hashing and text taken from the long.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableLong : IComparable
    {
        private long wrap;

        public NullableLong(long val)
        {
            wrap = val;
        }

        /// <summary>
        /// A null argument throws NullReferenceException here.
        /// </summary>
        public static explicit operator long(NullableLong o)
        {
            return o.wrap;
        }

        public static implicit operator NullableLong(long o)
        {
            return new NullableLong(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableLong)
            {
                return wrap.Equals(((NullableLong)o).wrap);
            }
            // Only a boxed long of the same value is equal, so a boxed int 5 gives false against
            // 5L.
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableLong)
            {
                return wrap.CompareTo(((NullableLong)o).wrap);
            }
            // Null returns 1, and a non-long object throws ArgumentException.
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
