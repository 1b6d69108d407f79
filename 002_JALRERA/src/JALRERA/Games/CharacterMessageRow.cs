using System;

namespace JALRERA.Games
{
  /// <summary>
  /// One message that MessageWindow shows: the speaker's post and name, and the text.
  /// </summary>
  [Serializable]
  public class CharacterMessageRow
  {
    public string CharacterPost;
    public string CharacterName;
    public string Message;
  }
}
