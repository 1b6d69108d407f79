/*
 * Declares a contract with one parameterless Execute method and no result.
 */
namespace PrimeFramework.Event
{
    public interface IExecuteConditional
    {
        void Execute();
    }
}
