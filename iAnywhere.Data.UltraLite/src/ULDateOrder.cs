/*
 * Orders in which the year, month and day parts can appear.
 */
namespace iAnywhere.Data.UltraLite
{
    public enum ULDateOrder
    {
        YMD,
        MDY,
        DMY
    }
}
