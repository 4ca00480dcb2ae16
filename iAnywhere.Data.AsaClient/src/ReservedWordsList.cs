namespace iAnywhere.Data
{
    /// <summary>
    /// The words of the SQL dialect that an identifier must quote. One list serves both
    /// providers: 013 and 002 compile this file, and find it from their own namespaces.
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
