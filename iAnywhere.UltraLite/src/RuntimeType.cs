/*
 * Runtime kinds stored as short values, zero and one respectively.
 */
namespace iAnywhere.UltraLite
{
    public enum RuntimeType : short
    {
        STANDALONE_UL = 0,
        UL_ENGINE_CLIENT = 1,
    }
}
