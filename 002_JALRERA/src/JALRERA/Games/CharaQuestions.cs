/*
 * Returns the CharaQuestions master list held by the Database instance.
 */
using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  public static class CharaQuestions
  {
    public static List<CharaQuestionsRow> Master()
    {
      return Database.Instance.MasterData.CharaQuestions;
    }
  }
}
