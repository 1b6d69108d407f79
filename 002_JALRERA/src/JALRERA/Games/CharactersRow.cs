using System;
using System.Globalization;
using UnityEngine;

namespace JALRERA.Games
{
  /// <summary>
  /// One character (devil) of the Characters master. Spell is the character's sprite name and the
  /// value of the Utage parameter "DevilName".
  /// </summary>
  [Serializable]
  public class CharactersRow
  {
    public int ID;
    public string Name;
    public bool Enable;
    public int MaxChapter;
    public string Spell;
    /// <summary>
    /// Theme colour as "#RRGGBB" (or "#RRGGBBAA").
    /// </summary>
    public string ColorCode;

    /// <summary>
    /// The character's theme colour from ColorCode; white when the code is missing or malformed.
    /// </summary>
    public Color ThemeColor()
    {
      var code = string.IsNullOrEmpty(ColorCode) ? string.Empty : ColorCode.TrimStart('#');
      uint value;
      if ((code.Length != 6 && code.Length != 8)
          || !uint.TryParse(code, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
      {
        return Color.white;
      }

      if (code.Length == 6) value = (value << 8) | 0xFF;
      return new Color(
        ((value >> 24) & 0xFF) / 255f,
        ((value >> 16) & 0xFF) / 255f,
        ((value >> 8) & 0xFF) / 255f,
        (value & 0xFF) / 255f);
    }

    /// <summary>
    /// Sprite name (atlas "characters") of this character's small devil: Spell + "_small".
    /// </summary>
    public string SmallDevilName()
    {
      return Spell + "_small";
    }
  }
}
