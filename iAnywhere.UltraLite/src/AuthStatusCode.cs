/*
 * Authentication status values stored as short, spaced in steps of 1000 after UNKNOWN at zero.
 */
namespace iAnywhere.UltraLite
{
    public enum AuthStatusCode : short
    {
        UNKNOWN         = 0,
        VALID           = 1000,
        VALID_BUT_EXPIRES_SOON      = 2000,
        EXPIRED          = 3000,
        INVALID          = 4000,
        IN_USE          = 5000,
    }
}
