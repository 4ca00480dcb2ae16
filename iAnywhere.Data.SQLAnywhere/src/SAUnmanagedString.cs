/*
 * Turns managed strings into character data sized one char past the string, either as a managed
 * array or in a buffer from SAUnmanagedMemory.Alloc.
 */
using System;

namespace iAnywhere.Data.SQLAnywhere
{
    internal sealed class SAUnmanagedString
    {
        public static char[] GetCharArray(string str)
        {
            // Appending '\0' first gives "ab" a three-char array ending in zero.
            return (str+'\0').ToCharArray();
        }

        public static unsafe IntPtr GetUnmanagedString(string str)
        {
            if (str == null)
            {
                return IntPtr.Zero;
            }
            // Bytes requested are two per char plus one extra char, so "ab" asks for 6.
            char* result = ((char*)SAUnmanagedMemory.Alloc((sizeof(char)) * (str.Length + 1)));
            char [] charArr = str.ToCharArray();
            for (int i = 0; i < charArr.Length; i++)
            {
                result[i] = charArr[i];
            }
            return (IntPtr)result;
        }
    }
}
