using System;
using UnityEngine;

namespace JALRERA.Games
{
  /// <summary>
  /// One dispatch area of the Area master. Minute is the dispatch time, Money the base reward,
  /// Release the money price to open the area and Extension the dia price of each expansion.
  /// </summary>
  [Serializable]
  public class AreaRow
  {
    public int ID;
    public string Name;
    /// <summary>
    /// Name of the summon type (SummonTypes master) that suits this area.
    /// </summary>
    public string Type;
    public int Minute;
    public int Money;
    public int Release;
    public int Extension;

    /// <summary>
    /// Colour of the summon type named by Type; white when no type has that name.
    /// </summary>
    public Color TypeColor()
    {
      var type = SummonTypes.Master().Find(row => row.Name == Type);
      return type != null ? type.Color() : Color.white;
    }
  }
}
