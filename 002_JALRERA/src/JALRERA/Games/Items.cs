/*
 * Serves the item master table and the player's item save rows. Finders look rows up by numeric or
 * enum ID, category queries keep only held items, and the shop list is reordered for display. Each
 * ItemsRow builds its own ItemStatus and ItemPurchase bound to itself.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class ItemsRow
  {
    public int ID;
    public string Name;
    public int CharacterId;
    public int ItemCategoryId;
    public int Value;
    public int Dia;
    public int Money;
    public string Description;
    public string BoxDescription;
    public string UseDescription;
    public bool ShopEnable;
    public int? AvatarType;
    public double? AvatarParameter;
    public int AppVersionId;
    public int DisplayFlag;
    public readonly ItemStatus Status;
    public readonly ItemPurchase Purchase;

    /// <summary>
    /// Status and Purchase keep a reference to this row, so they always read its current field
    /// values.
    /// </summary>
    public ItemsRow()
    {
      Status = new ItemStatus(this);
      Purchase = new ItemPurchase(this);
    }
  }

  [Serializable]
  public class Items
  {
    public List<ItemsRow> ItemsRow;

    public Items()
    {
    }

    public Items(string json)
    {
      var model = JsonMapper.ToObject<Items>(json);
      ItemsRow = model.ItemsRow;
    }

    public static List<ItemsRow> Master()
    {
      return Database.Instance.MasterData.Items;
    }

    public static List<ItemsRow> FindAllShopEnables()
    {
      return Master().FindAll(row => row.ShopEnable);
    }

    /// <summary>
    /// Moves the small devil chance item to index 2. The movie reward goes first when the item
    /// reward save data is present and can give a special reward, and last otherwise. FindAll
    /// returns a new list, so the master order is left untouched.
    /// </summary>
    public static List<ItemsRow> FindAllWithSortedShopEnables()
    {
      var rows = FindAllShopEnables();

      var devilChance = rows.Find(row => row.Status.GetItemId == ItemID.SmallDevilChance);
      rows.Remove(devilChance);
      rows.Insert(2, devilChance);

      var movieReward = rows.Find(row => row.Status.GetItemId == ItemID.MovieReward);
      rows.Remove(movieReward);
      var reward = Rewards.FindSaveData(RewardID.Item);
      var index = !reward.IsEmpty() && reward.CanSpecialReward() ? 0 : rows.Count;
      rows.Insert(index, movieReward);

      return rows;
    }

    public static ItemsRow FindMaster(int itemID)
    {
      return Master().Find(row => row.ID == itemID);
    }

    public static ItemsRow FindMaster(ItemID itemID)
    {
      return Master().Find(row => row.ID == (int)itemID);
    }

    public static List<UserItemDataRow> SaveDatas()
    {
      return Database.Instance.SaveData.UserItemData;
    }

    public static UserItemDataRow FindSaveData(int itemID)
    {
      return SaveDatas().Find(row => row.ItemID == itemID);
    }

    public static UserItemDataRow FindSaveData(ItemID itemID)
    {
      return FindSaveData((int)itemID);
    }

    public static List<UserItemDataRow> GetCategoryLists(int categoryID)
    {
      // Only rows with a count of at least one are returned.
      return SaveDatas().FindAll(row => row.CategoryID == categoryID && row.Count >= 1);
    }

    public static List<UserItemDataRow> GetCategoryLists(ItemCategoryType categoryID)
    {
      return GetCategoryLists((int)categoryID);
    }

    public static List<UserItemDataRow> GetTalkItemLists()
    {
      // Every held item outside the Items category counts as a talk item.
      return SaveDatas().FindAll(row => row.CategoryID != (int)ItemCategoryType.Items && row.Count >= 1);
    }

    public static int GetItemCount(int itemID)
    {
      var master = FindMaster(itemID);
      // Tickets are counted from BaseData.CharacterTicket instead of an item save row. Items
      // without a save row give 0.
      if (master != null && master.Status.GetItemId == ItemID.CabaretClubTicket)
      {
        return Database.Instance.SaveData.BaseData.CharacterTicket;
      }

      var saveData = FindSaveData(itemID);
      return saveData != null ? saveData.Count : 0;
    }
  }
}
