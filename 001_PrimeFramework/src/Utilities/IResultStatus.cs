/*
 * Exposes an action's outcome status together with the object that set it.
 */
namespace PrimeFramework.Utilities
{
    public interface IResultStatus
    {
        ResultStatus.Status GetStatus();

        object Owner { get; }
    }
}
