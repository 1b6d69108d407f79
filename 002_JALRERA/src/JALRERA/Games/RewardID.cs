namespace JALRERA.Games
{
  /// <summary>
  /// UserRewardDataRow.RewardID (0 = no row): the reward_type_id of the movie rewards
  /// (Reward.RewardTypeEnum BuyItemMovePlayBack = 1, GachaMoviePlayBack = 2).
  /// </summary>
  public enum RewardID
  {
    Item = 1,
    Gacha = 2,
  }
}
