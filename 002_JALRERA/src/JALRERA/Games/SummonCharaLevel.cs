using System;

namespace JALRERA.Games
{
  /// <summary>
  /// Dispatch bonus rates of one summon (CharacterID = SummonCharactersRow.ID) by its level; a
  /// rate of 0.15 adds 15% to the area's money.
  /// </summary>
  [Serializable]
  public class SummonCharaLevel
  {
    public int CharacterID;
    public double Level_1;
    public double Level_2;
    public double Level_3;
    public double Level_4;
    public double Level_5;
    public double Level_6;
    public double Level_7;
    public double Level_8;
    public double Level_9;
    public double Level_10;
  }
}
