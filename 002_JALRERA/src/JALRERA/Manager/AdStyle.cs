namespace JALRERA.Manager
{
    /// <summary>
    /// The kind of ad AdManager is asked to show.
    /// </summary>
    public enum AdStyle
    {
        Banner,
        Interstitial,
        RewardMovie,
    }
}
