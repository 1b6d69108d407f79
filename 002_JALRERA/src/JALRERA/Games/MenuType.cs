namespace JALRERA.Games
{
    /// <summary>
    /// What a MenuListRow opens. Serialized per row, so the order is fixed.
    /// </summary>
    public enum MenuType
    {
        Ranking,
        ItemBox,
        PresentBox,
        RewardVideo,
        OfficalTwetter,
        NameChange,
        ToggleSoundSE,
        ToggleSoundBGM,
        Notice,
        HowToUse,
        ContuctUs,
        Terms,
        SQ,
        BackUp
    }
}
