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

    /// <summary>
    /// The words of the SQL dialect that an identifier must quote.
    /// </summary>
    internal sealed class ReservedWordsList
    {
        public static readonly string[] s_ReservedWords = new string[]
        {
            "add", "all", "alter", "and", "any", "as", "asc", "begin", "between", "binary", "bit",
            "by", "call", "cascade", "case", "cast", "char", "check", "close", "commit", "connect",
            "constraint", "create", "cross", "current", "cursor", "date", "declare", "default",
            "delete", "desc", "distinct", "double", "drop", "else", "end", "escape", "except",
            "exists", "fetch", "float", "for", "foreign", "from", "full", "grant", "group", "having",
            "identified", "if", "in", "index", "inner", "insert", "integer", "intersect", "into", "is",
            "join", "key", "left", "like", "long", "not", "null", "numeric", "of", "on", "open",
            "option", "or", "order", "outer", "primary", "procedure", "references", "revoke",
            "right", "rollback", "select", "set", "smallint", "table", "then", "time", "timestamp",
            "to", "union", "unique", "update", "user", "using", "values", "varchar", "view", "when",
            "where", "while", "with"
        };
    }
}
