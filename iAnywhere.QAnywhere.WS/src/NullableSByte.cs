/*
 * Holds an sbyte in a reference type so a variable of it can be null, and lets the sbyte decide
 * conversion, equality, ordering, hashing and text.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableSByte : IComparable
    {
        private sbyte wrap;

        public NullableSByte(sbyte val)
        {
            wrap = val;
        }

        /// <summary>
        /// Casting null throws NullReferenceException when wrap is read.
        /// </summary>
        public static explicit operator sbyte(NullableSByte o)
        {
            return o.wrap;
        }

        public static implicit operator NullableSByte(sbyte o)
        {
            return new NullableSByte(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableSByte)
            {
                return wrap.Equals(((NullableSByte)o).wrap);
            }
            // Only a boxed sbyte of the same value matches, and a boxed int of that value gives
            // false.
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableSByte)
            {
                return wrap.CompareTo(((NullableSByte)o).wrap);
            }
            // Null returns 1, and a non-sbyte object throws ArgumentException.
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
