/*
 * Holds survey master rows and the user's save rows for them. The JSON constructor maps a whole
 * Enquetes object with LitJson and keeps only its row list, while the static lookups read the
 * loaded database.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class EnquetesRow
  {
    public int ID;
    public string Name;
    public int ItemID;
    public int Value;
    public int MaxCount;
  }

  [Serializable]
  public class Enquetes
  {
    public List<EnquetesRow> EnquetesRow;

    public Enquetes()
    {
    }

    public Enquetes(string json)
    {
      var model = JsonMapper.ToObject<Enquetes>(json);
      EnquetesRow = model.EnquetesRow;
    }

    public static List<EnquetesRow> Master()
    {
      return Database.Instance.MasterData.Enquetes;
    }

    public static EnquetesRow FindMaster(int enqueteID)
    {
      // Both finders return the first row matching the ID, or null when none exists.
      return Master().Find(row => row.ID == enqueteID);
    }

    public static List<UserEnqueteDataRow> SaveData()
    {
      return Database.Instance.SaveData.UserEnqueteData;
    }

    public static UserEnqueteDataRow FindSaveData(int enqueteID)
    {
      return SaveData().Find(row => row.EnqueteID == enqueteID);
    }
  }
}
