namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// The in-process runtime (ULRuntimeType.STANDALONE_UL), the default. It calls the same entry
    /// points as the engine client; the library that provides them decides where the database
    /// lives.
    /// </summary>
    internal class ULStandAloneIface : ULClientIface
    {
    }
}
