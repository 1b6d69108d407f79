namespace JALRERA.Slot
{
    /// <summary>
    /// スロットの絵柄
    /// <para>Names are the Type strings of the SlotPatterns master rows and the sprite names under
    /// "patterns"; the reels serialize the values.</para>
    /// </summary>
    public enum Pattern
    {
        /// <summary>はずれ</summary>
        Empty = 0,
        Sword,
        Wand,
        Grimoire,
        Stone,
        Medal,
        SoulStone,
        Summons,
        Magic,
        /// <summary>Medal as it is drawn on the reels outside Beginner.</summary>
        Gatyacoin_XL,
        Draw,
    }
}
