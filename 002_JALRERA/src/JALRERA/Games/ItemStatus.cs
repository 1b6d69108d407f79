/*
 * Answers state questions about one item row by casting its ID to ItemID and reading save data or
 * avatar records. IsAvatar is fixed at true, so both avatar checks always query CharaAvatars by
 * the item ID.
 */
using JALRERA.Manager;

namespace JALRERA.Games
{
  public class ItemStatus
  {
    private readonly ItemsRow _itemsRow;

    public ItemStatus(ItemsRow itemsRow)
    {
      _itemsRow = itemsRow;
    }

    public bool IsAvatar
    {
      get { return true; }
    }

    public ItemID GetItemId
    {
      get { return (ItemID)_itemsRow.ID; }
    }

    public bool HasMoney()
    {
      return _itemsRow.Money > 0;
    }

    public bool IsAvatarPurchased(int characterId)
    {
      return IsAvatar && CharaAvatars.FindMasterWithPresentID(_itemsRow.ID).IsPurchased(characterId);
    }

    public bool IsAvatarReleased(int characterId)
    {
      return IsAvatar && CharaAvatars.FindMasterWithPresentID(_itemsRow.ID).IsReleased(characterId);
    }

    public int? DiaCount
    {
      // Null for every item other than Dia, so callers can tell "not applicable" apart from a zero
      // balance.
      get { return GetItemId == ItemID.Dia ? Database.Instance.SaveData.GetDia() : (int?)null; }
    }

    public int? CabaretClubTicketCount
    {
      get { return GetItemId == ItemID.CabaretClubTicket ? Database.Instance.SaveData.BaseData.CharacterTicket : (int?)null; }
    }

    public int HoldItemCount
    {
      get { return 0; }
    }
  }
}
