using System;
using JALRERA.Manager;

namespace JALRERA.Games
{
  /// <summary>
  /// One avatar part of the CharaAvatars master. ID is what the character's AvatarParts hold and
  /// what the avatar setting sends; TypeID is a CharaAvatar.AvatarType; Parameter is the value of
  /// the Utage parameter that dresses the character. PresentID is the item that gives the part
  /// (0 = a default part every character has); for item parts ID equals PresentID, as the
  /// "presents" sprites and the given-avatar check (CharaAvatar) go by ID.
  /// </summary>
  [Serializable]
  public class CharaAvatarsRow
  {
    public int ID;
    public int TypeID;
    public int PresentID;
    public double Parameter;

    public bool IsDefault()
    {
      return PresentID == 0;
    }

    /// <summary>
    /// The item that gives this part; null for a default part.
    /// </summary>
    public ItemsRow PresentsRow()
    {
      return IsDefault() ? null : Items.FindMaster(PresentID);
    }

    /// <summary>
    /// The type's name in lower case ("jacket", "necklace", "wrist"): the folder of the default
    /// parts' sprites under "characters/avatar/".
    /// </summary>
    public string TypeIdToLower()
    {
      return ((CharaAvatar.AvatarType)TypeID).ToString().ToLower();
    }

    /// <summary>
    /// The Utage parameter of the part's slot, named as in UserCharaDataRow.AvatarData().
    /// </summary>
    public string ParameterName()
    {
      switch ((CharaAvatar.AvatarType)TypeID)
      {
        case CharaAvatar.AvatarType.Jacket: return "Dress";
        case CharaAvatar.AvatarType.Necklace: return "Necklace";
        case CharaAvatar.AvatarType.Wrist: return "Wrist";
        default: return string.Empty;
      }
    }

    /// <summary>
    /// True when the character wears this part.
    /// </summary>
    public bool IsSelectedAvatar(int characterId)
    {
      var charaData = Characters.FindSaveData(characterId);
      return charaData != null && charaData.IsMountingAvatar(ID);
    }

    /// <summary>
    /// Records in the user's avatar data that the character has been given this part.
    /// </summary>
    public void Purchase(int characterId)
    {
      if (IsDefault() || IsPurchased(characterId)) return;
      Database.Instance.SaveData.UserAvatarData.Add(new UserAvatarDataRow { ItemID = PresentID, CharacterID = characterId });
    }

    public bool IsPurchased(int characterId)
    {
      return !IsDefault() && Avatars.CheckPresent(characterId, PresentID);
    }

    /// <summary>
    /// A part can be worn when it is a default part or the character has been given it.
    /// </summary>
    public bool IsReleased(int characterId)
    {
      return IsDefault() || IsPurchased(characterId);
    }
  }
}
