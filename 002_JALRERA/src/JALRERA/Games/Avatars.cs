using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  public static class Avatars
  {
    public static List<AvatarsRow> Master()
    {
      return Database.Instance.MasterData.Avatars;
    }

    /// <summary>
    /// A new list on each call, so sorting it leaves the master order alone.
    /// </summary>
    public static List<AvatarsRow> FindAllWithShopEnable()
    {
      return Master().FindAll(row => row.ShopEnable);
    }

    public static AvatarsRow FindMaster(int itemID)
    {
      return Master().Find(row => row.ID == itemID);
    }

    public static List<UserAvatarDataRow> SaveData()
    {
      return Database.Instance.SaveData.UserAvatarData;
    }

    /// <summary>
    /// True when the avatar item has been given to the character.
    /// </summary>
    public static bool CheckPresent(int characterId, int avatarItemId)
    {
      return SaveData().Exists(row => row.CharacterID == characterId && row.ItemID == avatarItemId);
    }
  }
}
