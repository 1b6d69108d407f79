/*
 * A slot pattern row with a payout and six rate columns. Its Type is parsed as a Slot.Pattern and
 * is also the key passed to SlotStagings.LotteryGet.
 */
using System;

namespace JALRERA.Games
{
  [Serializable]
  public class SlotPatternsRow
  {
    public string ID;
    public string Type;
    public int Payout;
    public double SlotRateID_1;
    public double SlotRateID_2;
    public double SlotRateID_3;
    public double SlotRateID_4;
    public double SlotRateID_5;
    public double SlotRateID_6;

    public JALRERA.Slot.Pattern EnumPattern()
    {
      // Enum.Parse is case-sensitive here and throws ArgumentException when Type is not a Pattern
      // member.
      return (JALRERA.Slot.Pattern)Enum.Parse(typeof(JALRERA.Slot.Pattern), Type);
    }

    public SlotStagingsRow GetStaings()
    {
      return SlotStagings.LotteryGet(Type);
    }
  }
}
