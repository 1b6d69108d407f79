using System;
using JALRERA.Manager;

namespace JALRERA.Games
{
  /// <summary>
  /// One avatar item of the Avatars master: the shape of PresentsRow plus the character it is
  /// made for (CharacterID 0 = any character). ID is the item ID that the shop buys and that the
  /// user's item and avatar data hold.
  /// </summary>
  [Serializable]
  public class AvatarsRow
  {
    public int ID;
    public string Name;
    public string Description;
    public string DetailDescription;
    public int Dia;
    public int Money;
    public int Count;
    public bool ShopEnable;
    public bool IsAvatar;
    public int CharacterID;

    public bool IsCharactarEmpty()
    {
      return CharacterID == 0;
    }

    /// <summary>
    /// True once the user owns the avatar: it is still held as an item, or it has been given to a
    /// character already.
    /// </summary>
    public bool IsAvatarPurchased()
    {
      var saveData = Database.Instance.SaveData;
      return saveData.UserItemData.Exists(row =>
                 row.CategoryID == (int)ItemCategoryType.Avatars && row.ItemID == ID && row.Count >= 1)
          || saveData.UserAvatarData.Exists(row => row.ItemID == ID);
    }
  }
}
