/*
 * Two validation levels: express is value 0, full is value 1.
 */
namespace iAnywhere.Data.UltraLite
{
    public enum ULDBValid
    {
        EXPRESS_VALIDATE = 0,
        FULL_VALIDATE = 1,
    }
}
