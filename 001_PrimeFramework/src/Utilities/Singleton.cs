/*
 * Holds one eagerly created T in a static Instance; the base constructor calls the overridable
 * Init.
 */
namespace PrimeFramework.Utilities
{
    public class Singleton<T> where T : class, new()
    {
        public static readonly T Instance = new T();

        protected Singleton()
        {
            Init();
        }

        protected virtual void Init()
        {
        }
    }
}
