namespace PrimeFramework.Event
{
    /// <summary>
    /// Marks a class that reports events to modules through the container.
    /// </summary>
    public interface IReporter
    {
    }
}
