namespace JALRERA.Slot
{
    /// <summary>
    /// スロット開始チェックの結果（State.CheckStartSlot）
    /// </summary>
    public enum PlayErrorState
    {
        /// <summary>開始できる</summary>
        Success,
        /// <summary>本日の回転数制限を超えた</summary>
        TodayRotateLimitOver,
        /// <summary>所持金が足りない</summary>
        EnoughMoney,
    }
}
