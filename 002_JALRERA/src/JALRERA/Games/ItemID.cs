namespace JALRERA.Games
{
  /// <summary>
  /// Items master IDs of the items the code handles by name (ItemStatus casts ItemsRow.ID).
  /// </summary>
  public enum ItemID
  {
    TicketRecovery = 1,
    TimeSmooth = 2,
    BoysMediator = 3,
    SlotAutoPlay = 4,
    GachaMedal = 5,
    Dia = 6,
    Money = 7,
    MovieReward = 8,
    CabaretClubTicket = 9,
    SmallDevilChance = 10,
  }
}
