/*
 * Slot effect rows are parsed from JSON by the constructor that MasterData calls, then read back
 * through the database and matched by string ID.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class SlotEffectsRow
  {
    public string ID;
    public string Type;
    public string Value;
    public string About;

    public override string ToString()
    {
      return string.Format("[SlotEffectsRow: ID={0}, Type={1}, Value={2}, About={3}]", ID, Type, Value, About);
    }
  }

  [Serializable]
  public class SlotEffects
  {
    public List<SlotEffectsRow> SlotEffectsRow;

    public SlotEffects()
    {
    }

    public SlotEffects(string json)
    {
      var model = JsonMapper.ToObject<SlotEffects>(json);
      SlotEffectsRow = model.SlotEffectsRow;
    }

    public static List<SlotEffectsRow> Rows()
    {
      return Database.Instance.MasterData.SlotEffects;
    }

    public static SlotEffectsRow GetRow(string effectID)
    {
      // Compares IDs with ordinal string equality and returns the first match, or null.
      return Rows().Find(row => row.ID == effectID);
    }
  }
}
