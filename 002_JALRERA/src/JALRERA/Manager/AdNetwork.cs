namespace JALRERA.Manager
{
    /// <summary>
    /// Where an ad comes from. Lottery lets AdManager choose a network (AdManager.LotteryAdNetwork
    /// iterates all values).
    /// </summary>
    public enum AdNetwork
    {
        Lottery,
        Google,
        AppLovin,
    }
}
