using System;
using JALRERA.Manager;

namespace JALRERA.Games
{
  /// <summary>
  /// One profile question of the CharaQuestions master; each character's answer is a
  /// CharaProfilesRow.
  /// </summary>
  [Serializable]
  public class CharaQuestionsRow
  {
    public int ID;
    public string Value;

    /// <summary>
    /// The character's answer to this question; empty when the master has none.
    /// </summary>
    public string CharaAnswer(int characterId)
    {
      var profile = Database.Instance.MasterData.CharaProfiles
        .Find(row => row.CharacterID == characterId && row.QuestionID == ID);
      return profile != null ? profile.Value : string.Empty;
    }
  }
}
