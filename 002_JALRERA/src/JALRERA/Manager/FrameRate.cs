namespace JALRERA.Manager
{
    /// <summary>
    /// Frame pacing set by SystemManager.ChangeFrameRate: Row (low) runs without vsync, High with it.
    /// </summary>
    public enum FrameRate
    {
        Row,
        High,
    }
}
