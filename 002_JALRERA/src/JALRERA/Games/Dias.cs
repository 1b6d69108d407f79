/*
 * Exposes the dia pack master list and its store identifiers. A row credits its Count to the save
 * data, and CheckBuySp is true while no special-item save entry exists for the row's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class DiasRow
  {
    public int ID;
    public int Count;
    public int FreeCount;
    public int Price;
    public string Identifier;
    public bool Special;
    public string Description;
    public string Label;

    public void Add()
    {
      Database.Instance.SaveData.ChargeDia(Count);
    }

    public bool CheckBuySp()
    {
      var saveData = SaveSpItemList.FindSaveData(ID);
      return saveData == null;
    }
  }

  [Serializable]
  public static class Dias
  {
    public static List<DiasRow> Master()
    {
      return Database.Instance.MasterData.Dias;
    }

    public static List<string> Identifiers()
    {
      // The identifiers keep master order.
      return Master().Select(row => row.Identifier).ToList();
    }
  }
}
