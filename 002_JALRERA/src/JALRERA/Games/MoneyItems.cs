/*
 * Money item rows are keyed by level, and the current row comes from the player's MoneyLevel. A
 * row adds its Money to the balance, and Purchase passes its Value to UseDiaCheck.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class MoneyItemsRow
  {
    public int ID;
    public int Level;
    public int Value;
    public int Money;
    public int Rate;

    public void Add()
    {
      Database.Instance.SaveData.BaseData.Money += Money;
    }

    public bool Purchase()
    {
      return Database.Instance.SaveData.UseDiaCheck(Value);
    }
  }

  public static class MoneyItems
  {
    public static List<MoneyItemsRow> Master()
    {
      return Database.Instance.MasterData.MoneyItems;
    }

    public static MoneyItemsRow FindWithCurrentLevel()
    {
      return Find(Database.Instance.SaveData.BaseData.MoneyLevel);
    }

    public static MoneyItemsRow Find(int level)
    {
      // Levels below 1 are clamped, so level 0 and level -2 both return the Level 1 row.
      if (level < 1)
      {
        level = 1;
      }

      return Master().Find(row => row.Level == level);
    }
  }
}
