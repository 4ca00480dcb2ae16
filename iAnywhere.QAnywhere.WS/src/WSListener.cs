/*
 * Callback that receives either a WSResult or a WSException with its result.
 */
namespace iAnywhere.QAnywhere.WS
{
    public interface WSListener
    {
        void OnResult(WSResult wsResult);
        void OnException(WSException e, WSResult wsResult);
    }
}
