/*
 * Login bonus master rows hold per-day rewards. SetContinuous sets each row's received and current
 * flags from the player's streak, and GetItemID maps the row's reward code to an ItemID.
 */
using System;
using System.Collections.Generic;
using JALRERA.Manager;

namespace JALRERA.Games
{
  [Serializable]
  public class LoginBonusRow
  {
    public int ID;
    public int Days;
    public int ItemID;
    public int Value;
    public int ContinuousLogin;
    public int PanelID;
    private bool _isGet;
    private bool _isCurrent;

    /// <summary>
    /// For a row with ContinuousLogin 3, a streak of 5 marks it received, and a streak of 3 marks
    /// it current but not yet received.
    /// </summary>
    public void SetContinuous(int continuous)
    {
      _isGet = ContinuousLogin < continuous;
      _isCurrent = ContinuousLogin == continuous;
    }

    public bool IsCurrent()
    {
      return _isCurrent;
    }

    public bool IsGet()
    {
      return _isGet;
    }

    public bool IsNormalPanel()
    {
      return PanelID == 1;
    }

    public ItemID GetItemID()
    {
      // Codes 1 to 6 map to fixed items. Any other code falls back to TimeSmooth, the same item as
      // code 2.
      switch (ItemID)
      {
        case 1:
          return JALRERA.Games.ItemID.TicketRecovery;
        case 2:
          return JALRERA.Games.ItemID.TimeSmooth;
        case 3:
          return JALRERA.Games.ItemID.BoysMediator;
        case 4:
          return JALRERA.Games.ItemID.SlotAutoPlay;
        case 5:
          return JALRERA.Games.ItemID.GachaMedal;
        case 6:
          return JALRERA.Games.ItemID.Dia;
        default:
          return JALRERA.Games.ItemID.TimeSmooth;
      }
    }
  }

  public static class LoginBonus
  {
    public static List<LoginBonusRow> Master()
    {
      return Database.Instance.MasterData.LoginBonus;
    }

    public static LoginBonusRow Find(int days)
    {
      return Master().Find(row => row.Days == days);
    }
  }
}
