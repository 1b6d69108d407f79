namespace JALRERA.Scripts.Network.IO.Load
{
    /// <summary>
    /// Where a load reads from.
    /// </summary>
    public interface ILoadCondition
    {
        string Path { get; set; }
    }
}
