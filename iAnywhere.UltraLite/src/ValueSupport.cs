/*
 * Helpers for moving values across the native boundary: they turn native strings returned by the
 * imports into managed strings, copy raw memory, and build null-terminated char arrays to pass
 * into native calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace iAnywhere.UltraLite {
    /// <summary>
    /// A class to support value operations
    /// </summary>
    internal class ValueSupport {

        #region Dll Imports

        /// <summary>
        /// ULNET native function imports, used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        internal unsafe extern static void ULNET_FreePtr(void* ptr);

        /// <summary>
        /// ULNETC native function imports, used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        internal unsafe extern static void ULNETC_FreePtr(void* ptr);

        #endregion

        internal unsafe static string CharPtrToString(char* str) {
            string retStr;

            // A null pointer yields null, and nothing is freed.
            if (str == null) {
                return null;
            }

            retStr = new String(str);

            // The managed copy is made before this point because the native buffer is released
            // here, through the library that DatabaseManager._nonClient selects.
            if (DatabaseManager._nonClient)
            {
                ULNET_FreePtr((void*)str);
            }
            else
            {
                ULNETC_FreePtr((void*)str);
            }

            return retStr;
        }

        public unsafe static void Copy(void* src, void* dst, int count) {
            byte* pSrc, pDst;

            pSrc = (byte*)src;
            pDst = (byte*)dst;

            // The copy runs forward when the source lies above the destination and backward
            // otherwise, so bytes of an overlapping source are read before they are overwritten;
            // equal pointers copy nothing.
            if (pSrc > pDst) {
                while (count-- != 0) {
                    *pDst++ = *pSrc++;
                }
            }
            else if (pSrc < pDst) {
                pSrc += count;
                pDst += count;
                while (count-- != 0) {
                    *--pDst = *--pSrc;
                }
            }
        }

        internal static char[] ToNullArray(string s) {
            char[] orig = s.ToCharArray();
            // One extra slot holds the terminating '\0', so "ab" becomes {'a','b','\0'} of length
            // 3.
            char[] nulled = new char[orig.Length + 1];

            for (int i = 0; i < orig.Length; ++i) {
                nulled[i] = orig[i];
            }
            nulled[orig.Length] = '\0';

            return nulled;
        }
    }
}
