namespace JALRERA.Slot
{
    /// <summary>
    /// スロットのグレード
    /// <para>Cast from the grade toggle index in the arena entrance, so the order follows the toggles.</para>
    /// </summary>
    public enum Grade
    {
        /// <summary>初級者（1日の回転数制限あり）</summary>
        Beginner = 0,
        /// <summary>上級者</summary>
        Senior = 1,
    }
}
