/*
 * Four status codes whose integer values are fixed from 0 to 3.
 */
namespace iAnywhere.QAnywhere.WS
{
    public enum WSStatus
    {
        STATUS_SUCCESS = 0,
        STATUS_ERROR = 1,
        STATUS_QUEUED = 2,
        STATUS_RESULT_AVAILABLE = 3,
    }
}
