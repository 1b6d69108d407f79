namespace JALRERA.Manager
{
    /// <summary>
    /// Location names passed to AdManager's interstitial calls (reported to the ad network).
    /// </summary>
    public static class AdLocation
    {
        public const string Default = "Default";
    }
}
