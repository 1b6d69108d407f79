namespace PrimeFramework.Event
{
    /// <summary>
    /// Marks a module that stands alone; events can be reported to it.
    /// </summary>
    public interface IIndependentModule : IModular
    {
    }
}
