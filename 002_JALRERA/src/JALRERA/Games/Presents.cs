/*
 * Present master rows are read from the loaded database and looked up by numeric or ItemID value,
 * or filtered to the shop-enabled ones.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class PresentsRow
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

    /// <summary>
    /// Both checks fetch the master row with this ID again and test its prices, so they throw if no
    /// master row has this ID. IsDiaMoney needs both a money price and a dia price of at least 1.
    /// </summary>
    public bool IsMoney()
    {
      return Presents.FindMaster(ID).Money >= 1;
    }

    public bool IsDiaMoney()
    {
      return Presents.FindMaster(ID).Money >= 1 && Presents.FindMaster(ID).Dia >= 1;
    }
  }

  [Serializable]
  public static class Presents
  {
    public static List<PresentsRow> Master()
    {
      return Database.Instance.MasterData.Presents;
    }

    public static List<PresentsRow> FindAllWithShopEnable()
    {
      return Master().FindAll(row => row.ShopEnable);
    }

    public static PresentsRow FindMaster(int itemID)
    {
      return Master().Find(row => row.ID == itemID);
    }

    public static PresentsRow FindMaster(ItemID itemID)
    {
      return Master().Find(row => row.ID == (int)itemID);
    }
  }
}
