namespace JALRERA.Manager
{
    /// <summary>
    /// Where the banner ad sits on the screen.
    /// </summary>
    public enum BannerPosition
    {
        Bottom,
    }
}
