namespace PrimeFramework.Event
{
    /// <summary>
    /// Marks a class that binds to modules through the container.
    /// </summary>
    public interface ISubcriber
    {
    }
}
