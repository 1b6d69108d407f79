using System;

namespace JALRERA.Games
{
  /// <summary>
  /// One character's answer (Value) to one profile question (QuestionID = CharaQuestionsRow.ID)
  /// of the CharaProfiles master; ID is the profile ID that the user's SaveProfileData holds.
  /// </summary>
  [Serializable]
  public class CharaProfilesRow
  {
    public int ID;
    public int CharacterID;
    public int QuestionID;
    public string Value;
  }
}
