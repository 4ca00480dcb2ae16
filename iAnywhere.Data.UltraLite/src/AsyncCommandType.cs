namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Enum that says what ULCommand method is being executed asynchronously.
    /// </summary>
    enum AsyncCommandType
    {
        /// <summary>
        /// Values start at 0 in declaration order, so ExecuteReader is the default.
        /// </summary>
        ExecuteReader,
        ExecuteNonQuery,
    }
}
