namespace PrimeFramework.Event
{
    /// <summary>
    /// Marks a module that depends on others.
    /// </summary>
    public interface IDependentModule : IModular
    {
    }
}
