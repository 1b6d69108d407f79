/*
 * Filters the master still rows to enabled ones, then narrows them by character, chapter or
 * special flag. Each row decides its own release state from the character's save data, and a debug
 * build treats every still as released.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games
{
  [Serializable]
  public class CharaStillsRow
  {
    public int ID;
    public int CharaID;
    public int Chapter;
    public string FileName;
    public bool IsSpecial;
    public bool Enable;
    public string Comment;

    /// <summary>
    /// A still is locked when there is no save data, and a special still also needs its premium
    /// release. A maxed level unlocks every chapter; otherwise only chapters before the current
    /// scenario chapter count, so at chapter 3 chapters 1 and 2 are released but 3 is not.
    /// </summary>
    public bool IsReleased()
    {
      var saveData = Characters.FindSaveData(CharaID);
      if (saveData == null)
      {
        return false;
      }

      if (IsSpecial && !saveData.IsPremiumReleased(ID))
      {
        return false;
      }

      if (saveData.IsLevelMax())
      {
        return true;
      }

      return Chapter < saveData.ScenarioLevelsRow().Chapter;
    }
  }

  [Serializable]
  public static class CharaStills
  {
    public static List<CharaStillsRow> MasterRows()
    {
      return Database.Instance.MasterData.CharaStills.FindAll(row => row.Enable);
    }

    public static List<CharaStillsRow> MasterRows(int charaId)
    {
      return MasterRows().FindAll(row => row.CharaID == charaId);
    }

    public static List<CharaStillsRow> ReleasedMasterRows(int charaId)
    {
      return MasterRows().FindAll(row => row.CharaID == charaId && (row.IsReleased() || AppSettings.IsDebugBuild));
    }

    public static List<CharaStillsRow> PremiumMasterRows(int charaId)
    {
      return MasterRows(charaId).FindAll(row => row.IsSpecial);
    }

    public static CharaStillsRow GetMasterStillRow(int charaId, int chapter)
    {
      // Returns the first enabled match, special or not, or null when none exists.
      return MasterRows().Find(row => row.CharaID == charaId && row.Chapter == chapter);
    }

    public static int GetPremiumStillID(int charaId, int chapter)
    {
      // 0 when no enabled special still exists for that chapter.
      var row = MasterRows(charaId).Find(r => r.IsSpecial && r.Chapter == chapter);
      return row != null ? row.ID : 0;
    }
  }
}
