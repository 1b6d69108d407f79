using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  public static class CharaAvatars
  {
    public static List<CharaAvatarsRow> Master()
    {
      return Database.Instance.MasterData.CharaAvatars;
    }

    /// <summary>
    /// The parts of one type (CharaAvatar.AvatarType), in master order.
    /// </summary>
    public static List<CharaAvatarsRow> Master(int typeId)
    {
      return Master().FindAll(row => row.TypeID == typeId);
    }

    /// <summary>
    /// Returns null for an unknown ID.
    /// </summary>
    public static CharaAvatarsRow FindMaster(int avatarId)
    {
      return Master().Find(row => row.ID == avatarId);
    }

    /// <summary>
    /// The part given by the item; null when the item gives no part.
    /// </summary>
    public static CharaAvatarsRow FindMasterWithPresentID(int itemId)
    {
      return Master().Find(row => row.PresentID == itemId);
    }
  }
}
