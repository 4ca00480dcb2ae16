using System;
using System.Runtime.InteropServices;

namespace iAnywhere.Data.UltraLite
{
//WinMobile has to define DONT_HAVE_UNSIGNED
#if DONT_HAVE_UNSIGNED
using ushort = System.UInt16;
using uint   = System.UInt32;
#endif

/**
 * This class is used for all the code to go back and forth over
 * the native boundary.
 */
internal class ValueSupport
{
    //Unmanaged implementation for the method below
    [DllImport("ulnet10.dll")]
    internal unsafe static extern void ULNET_FreePtr(void *ptr);
    [DllImport("ulnetclient10.dll")]
    internal unsafe static extern void ULNETC_FreePtr(void *ptr);

    internal unsafe static string CharPtrToString(char *str)
    {
        if (str == null)
        {
            return null;
        }
        string retVal = new string(str);
        unsafe
        {
            if (ULDatabaseManager._nonClient)
            {
                ULNET_FreePtr(str);
            }
            else
            {
                ULNETC_FreePtr(str);
            }
        }
        return retVal;
    }

    public unsafe static void Copy(void *src, void *dst, int count)
    {
        byte *ps = (byte *)src;
        byte *pd = (byte *)dst;
        if ((ulong)ps > (ulong)pd)
        {
            for( ; count != 0; count-- )
            {
                *pd++ = *ps++;
            }
        }
        else if ((ulong)ps < (ulong)pd)
        {
            ps += count;
            pd += count;
            for( ; count != 0; count-- )
            {
                *--pd = *--ps;
            }
        }
    }
}
}
