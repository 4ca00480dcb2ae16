/*
 * Holds a float inside a reference type so that a variable of it can be null, and passes equality,
 * ordering, hashing and text to the float.
 */
using System;

namespace iAnywhere.QAnywhere.WS
{
    public class NullableFloat : IComparable
    {
        private float wrap;

        public NullableFloat(float val)
        {
            wrap = val;
        }

        /// <summary>
        /// Casting a null reference throws NullReferenceException.
        /// </summary>
        public static explicit operator float(NullableFloat o)
        {
            return o.wrap;
        }

        public static implicit operator NullableFloat(float o)
        {
            return new NullableFloat(o);
        }

        public override string ToString()
        {
            return wrap.ToString();
        }

        public override bool Equals(object o)
        {
            if (o is NullableFloat)
            {
                return wrap.Equals(((NullableFloat)o).wrap);
            }
            // Only a boxed float of equal value matches here, so a boxed double 1.0 gives false.
            return wrap.Equals(o);
        }

        public int CompareTo(object o)
        {
            if (o is NullableFloat)
            {
                return wrap.CompareTo(((NullableFloat)o).wrap);
            }
            // Null returns 1, and a non-float argument throws ArgumentException.
            return wrap.CompareTo(o);
        }

        public override int GetHashCode()
        {
            return wrap.GetHashCode();
        }
    }
}
