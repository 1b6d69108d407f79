/*
 * Scenario level rows are looked up by ID, and each row finds its neighbours by working out their
 * IDs.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class ScenarioLevelsRow
  {
    public int ID;
    public int Chapter;
    public int Ep;
    public int Point;
    public int Love;

    public ScenarioLevelsRow PrevRow()
    {
      // The ID is (Chapter - 1) * 10 + Ep, minus one here and plus one in NextRow. Chapter 2,
      // episode 3 looks up 12 for the previous row and 14 for the next, and an ID with no row
      // gives null.
      return ScenarioLevels.Find((Chapter - 1) * 10 + Ep - 1);
    }

    public ScenarioLevelsRow NextRow()
    {
      return ScenarioLevels.Find((Chapter - 1) * 10 + Ep + 1);
    }
  }

  [Serializable]
  public static class ScenarioLevels
  {
    public static List<ScenarioLevelsRow> Master()
    {
      return Database.Instance.MasterData.ScenarioLevels;
    }

    public static ScenarioLevelsRow Find(int scenarioLevel)
    {
      return Master().Find(row => row.ID == scenarioLevel);
    }
  }
}
