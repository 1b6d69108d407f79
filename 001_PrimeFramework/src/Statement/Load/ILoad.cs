/*
 * Starts loading with a supplied coroutine and stops it on request.
 */
namespace PrimeFramework.Statement.Load
{
    public interface ILoad
    {
        void StartLoading(ILoadCoroutine loadCoroutine);

        void StopLoading();
    }
}
