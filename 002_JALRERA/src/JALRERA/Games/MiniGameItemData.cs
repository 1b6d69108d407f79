using System;

namespace JALRERA.Games
{
  /// <summary>
  /// One item won in a mini game, sent as JSON in the "GetItems" form field.
  /// </summary>
  [Serializable]
  public class MiniGameItemData
  {
    public int ItemId;
    public int GetCount;
  }
}
