/*
 * Plain serializable ID-and-name rows for icon categories and item categories.
 */
using System;

namespace JALRERA.Games
{
  [Serializable]
  public class IconCategoryRow
  {
    public int ID;
    public string Name;
  }

  [Serializable]
  public class ItemCatetoryRow
  {
    public int ID;
    public string Name;
  }
}
