using System;
using System.Runtime.InteropServices;

namespace iAnywhere.Data.SQLAnywhere
{
    internal sealed class SAUnmanagedMemory
    {
        /// <summary>
        /// Allocates size bytes from the process heap; the caller frees them with Free.
        /// </summary>
        public static unsafe void* Alloc(int size)
        {
            return (void*)Marshal.AllocHGlobal(size);
        }
    }
}
