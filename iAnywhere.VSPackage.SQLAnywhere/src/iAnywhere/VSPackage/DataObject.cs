/*
 * Shared enumerations: data object kinds, parameter roles, document language (set by
 * Utility.GetLanguage), and name/owner sort orders.
 */
namespace iAnywhere.VSPackage
{
	public enum DataObjectType
	{
		Column = 0,
		Connection,
		Parameter,
		Procedure,
		Table,
		View
	}

    public enum ParameterType
    {
        FunctionReturnValue = 0,
        NormalParameter,
        ResultsetVariable,
        SqlState,
        SqlCode
    }

    public enum Language
    {
        CS = 0, 
        VB,
        Unsupported
    }

    public enum SortDataObject
    {
		NameOwner = 0,
        OwnerName = 1
    }
}
