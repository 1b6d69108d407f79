namespace JALRERA.Scripts.Network.Conflict
{
    /// <summary>
    /// A value AutoConflictManager can settle against another copy of it: the higher
    /// ConflictPriority wins, and the larger ConflictCompare (such as a time in ticks) must be
    /// on that side.
    /// </summary>
    public interface IAutoConflicter
    {
        byte ConflictPriority { get; }
        long ConflictCompare { get; }
    }
}
