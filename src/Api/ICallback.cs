/*
 * Declares a callback that receives a single response of any type T.
 */
namespace welmetix.Api
{
    public interface ICallback
    {
        void OnResponse<T>(T response);
    }
}
