/*
 * Orders are master rows bought with money. The current list holds rows whose Releases include the
 * current character's scenario chapter, sorted from most to least expensive.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class OrdersRow
  {
    public int ID;
    public string Name;
    public int Money;
    public List<int> Releases;
    public string IconName;
    public int TypeID;

    public bool Purchase()
    {
      // The balance is checked first, so a short balance returns false and charges nothing.
      if (Database.Instance.SaveData.BaseData.Money < Money)
      {
        return false;
      }

      Database.Instance.SaveData.MoneyPayment(Money);
      return true;
    }
  }

  public static class Orders
  {
    public static List<OrdersRow> Master()
    {
      return Database.Instance.MasterData.Orders;
    }

    public static OrdersRow Find(int orderId)
    {
      return Master().Find(row => row.ID == orderId);
    }

    public static List<OrdersRow> FindAllWithCurrentCharaceter()
    {
      var rows = Master().FindAll(row => row.Releases.Contains(Characters.CurrentData().ScenarioLevelsRow().Chapter));
      // Comparing b to a sorts by Money in descending order.
      rows.Sort((a, b) => b.Money.CompareTo(a.Money));
      return rows;
    }
  }
}
