using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  public static class Characters
  {
    /// <summary>
    /// The contract that UpdateCurrentData last saw; 0 until a current character is first read.
    /// </summary>
    private static int _contractedId;

    public static List<CharactersRow> Master()
    {
      return Database.Instance.MasterData.Characters;
    }

    /// <summary>
    /// Returns null for an unknown ID.
    /// </summary>
    public static CharactersRow FindMaster(int characterId)
    {
      return Master().Find(row => row.ID == characterId);
    }

    public static List<UserCharaDataRow> SaveData()
    {
      return Database.Instance.SaveData.UserCharaData;
    }

    /// <summary>
    /// Returns null when the user has no data for this character.
    /// </summary>
    public static UserCharaDataRow FindSaveData(int characterId)
    {
      return SaveData().Find(row => row.CharacterID == characterId);
    }

    /// <summary>
    /// Save data of the contracted character (BaseData.CharacterId). Looked up on every call, so a
    /// reload of the character data or a change of contract is seen at once.
    /// </summary>
    public static UserCharaDataRow CurrentData()
    {
      return FindSaveData(CurrentId());
    }

    /// <summary>
    /// Master row of the contracted character; null before a character is chosen (CharacterId 0).
    /// </summary>
    public static CharactersRow CurrentRow()
    {
      return FindMaster(CurrentId());
    }

    /// <summary>
    /// Called after the server has answered a contract change or a purchase for the character:
    /// when the contracted character differs from the one seen before, the change is reported to
    /// analytics.
    /// </summary>
    public static void UpdateCurrentData()
    {
      var currentId = Database.Instance.SaveData.BaseData.CharacterId;
      if (_contractedId != 0 && _contractedId != currentId)
      {
        var prev = FindMaster(_contractedId);
        var next = FindMaster(currentId);
        AnalyticsManager.CharacterChange(prev != null ? prev.Name : string.Empty, next != null ? next.Name : string.Empty);
      }

      _contractedId = currentId;
    }

    private static int CurrentId()
    {
      var currentId = Database.Instance.SaveData.BaseData.CharacterId;
      if (_contractedId == 0) _contractedId = currentId;
      return currentId;
    }
  }
}
