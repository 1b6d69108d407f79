/*
 * Declares a contract for objects carrying a readable and writable Note string.
 */
namespace PrimeFramework.Event
{
    public interface IModular
    {
        string Note { get; set; }
    }
}
