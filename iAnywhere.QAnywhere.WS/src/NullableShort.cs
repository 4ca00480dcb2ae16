/*
 * Wraps a short in a reference type so that a variable holding one can be null, with equality,
 * ordering, hashing and text all delegated to the short.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableShort : IComparable
    {
        private short wrap;

        public NullableShort(short val)
        {
            wrap = val;
        }

        /// <summary>
        /// A null argument throws NullReferenceException when wrap is read.
        /// </summary>
        public static explicit operator short(NullableShort o)
        {
            return o.wrap;
        }

        public static implicit operator NullableShort(short o)
        {
            return new NullableShort(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableShort)
            {
                return wrap.Equals(((NullableShort)o).wrap);
            }
            // Only a boxed short of equal value matches, so a boxed int 7 gives false against 7.
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableShort)
            {
                return wrap.CompareTo(((NullableShort)o).wrap);
            }
            // Null returns 1, and a non-short object throws ArgumentException.
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
