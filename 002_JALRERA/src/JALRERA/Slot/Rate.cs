namespace JALRERA.Slot
{
    /// <summary>
    /// スロットのレート（1回のベット額）
    /// <para>Cast from the rate button index in the arena entrance; State.RateToMoney gives the bet.</para>
    /// </summary>
    public enum Rate
    {
        _100 = 0,
        _1000 = 1,
        _10000 = 2,
    }
}
