namespace iAnywhere.Data.UltraLite {
	/// <summary>
	/// Values are single bits that combine with |. Default is the empty set.
	/// </summary>
	[System.Flags]
	public enum ULBulkCopyOptions
	{
		Default			= 0X00000000,
		KeepIdentity		= 0X00000001,
		UseInternalTransaction	= 0X00000002,
	}

    /// <summary>
    /// Values used to control the quote and comma-prefix hint behavior for ULExpression.GetText.
    /// </summary>
    enum ULColumnNameType : short
    {
        Sql,
        SqlColumnOnly,
        BaseTable,
        BaseColumn,
        Base
    }
}
