namespace JALRERA.Games
{
  /// <summary>
  /// The "game_type" sent with a mini game's rewards.
  /// </summary>
  public enum MiniGameType
  {
    TapGame = 1,
    Slot = 2,
  }
}
