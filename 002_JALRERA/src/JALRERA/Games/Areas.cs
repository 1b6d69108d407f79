using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  public static class Areas
  {
    public static List<AreaRow> Master()
    {
      return Database.Instance.MasterData.Area;
    }

    public static AreaRow FindMaster(int areaId)
    {
      return Master().Find(row => row.ID == areaId);
    }

    public static List<UserAreaDataRow> SaveData()
    {
      return Database.Instance.SaveData.UserAreaData;
    }

    /// <summary>
    /// The user's row for the area; null when the user has none, i.e. the area is not released.
    /// </summary>
    public static UserAreaDataRow GetSaveData(int areaId)
    {
      return SaveData().Find(row => row.AreaID == areaId);
    }
  }
}
