namespace JALRERA.Games
{
  /// <summary>
  /// UserItemDataRow.CategoryID: which master (Items, Presents, Avatars) the ItemID belongs to.
  /// </summary>
  public enum ItemCategoryType
  {
    Items = 1,
    Presents = 2,
    Avatars = 3,
  }
}
