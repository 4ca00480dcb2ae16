namespace iAnywhere.Data.AsaClient
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reports an exception that the provider is about to throw to the trace listeners.
    /// </summary>
    internal sealed class AsaTrace
    {
        public static void Exception(Exception e)
        {
            Trace.WriteLine("iAnywhere.Data.AsaClient: " + e.GetType().Name + ": " + e.Message);
        }
    }

    /// <summary>
    /// The provider's messages by number; {0}, {1}, ... take the arguments in order.
    /// </summary>
    internal sealed class AsaRes
    {
        private static readonly Dictionary<int, string> s_Messages = new Dictionary<int, string>
        {
            { 14958, "The collection '{0}' is not supported." },
            { 14959, "Expected {0} restrictions for collection '{1}', but {2} were given." }
        };

        public static string GetString(int id, params string[] args)
        {
            return String.Format(s_Messages[id], args);
        }
    }

    internal sealed class AsaUnmanagedMemory
    {
        /// <summary>
        /// Allocates size bytes from the process heap.
        /// </summary>
        public static unsafe void* Alloc(int size)
        {
            return (void*)Marshal.AllocHGlobal(size);
        }
    }
}
