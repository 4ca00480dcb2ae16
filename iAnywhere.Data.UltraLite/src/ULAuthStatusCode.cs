/*
 * Status values, stored as a short, that an authorization check reports.
 */
namespace iAnywhere.Data.UltraLite
{
    public enum ULAuthStatusCode : short
    {
        UNKNOWN = 0,
        VALID = 1,
        VALID_BUT_EXPIRES_SOON = 2,
        EXPIRED = 3,
        INVALID = 4,
        IN_USE = 5,
    }
}
