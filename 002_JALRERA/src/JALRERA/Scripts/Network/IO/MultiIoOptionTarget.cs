namespace JALRERA.Scripts.Network.IO
{
    /// <summary>
    /// Where MultiIo reads and writes (MultiIoOption; the editor always uses Local).
    /// </summary>
    public enum MultiIoOptionTarget
    {
        Local,
        Firebase,
        Server,
    }
}
