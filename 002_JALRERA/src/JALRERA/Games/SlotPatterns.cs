using System.Collections.Generic;
using LitJson;
using PrimeFramework.Semantic;

namespace JALRERA.Games
{
	[System.Serializable]
	public class SlotPatterns
	{
		public List<SlotPatternsRow> SlotPatternsRow;

		public SlotPatterns() {}

		public SlotPatterns(string json)
		{
			var instance = JsonMapper.ToObject<SlotPatterns>(json);
			SlotPatternsRow = instance.SlotPatternsRow;
		}

		public static List<SlotPatternsRow> Rows()
		{
			return Database<Manager.Database>.Instance.MasterData.SlotPatterns;
		}

		/// <summary>
		/// Weighted draw: the column is picked by rate, and grade Beginner uses IDs 1 to 3 while any other
		/// grade uses IDs 4 to 6. With weights 2, 3, 5 the total is 10 and a roll of 4.5 lands on
		/// the second row.
		/// </summary>
		public static SlotPatternsRow LotteryGet(Slot.Grade grade, Slot.Rate rate)
		{
			double total = 0;
			foreach (SlotPatternsRow row in Rows())
			{
				switch (rate)
				{
				case Slot.Rate._100:
					total += (grade == Slot.Grade.Beginner ? row.SlotRateID_1 : row.SlotRateID_4);
					break;
				case Slot.Rate._1000:
					total += (grade == Slot.Grade.Beginner ? row.SlotRateID_2 : row.SlotRateID_5);
					break;
				case Slot.Rate._10000:
					total += (grade == Slot.Grade.Beginner ? row.SlotRateID_3 : row.SlotRateID_6);
					break;
				}
			}

			// The float Range includes both ends, so a roll equal to total never goes below zero
			// and falls through to the last row with a weight.
			double rand = UnityEngine.Random.Range(0.0f, (float)total);
			SlotPatternsRow last = null;

			foreach(SlotPatternsRow row in Rows())
			{
				var before = rand;
				switch (rate)
				{
				case Slot.Rate._100:
					rand -= (grade == Slot.Grade.Beginner ? row.SlotRateID_1 : row.SlotRateID_4);
					break;
				case Slot.Rate._1000:
					rand -= (grade == Slot.Grade.Beginner ? row.SlotRateID_2 : row.SlotRateID_5);
					break;
				case Slot.Rate._10000:

					rand -= (grade == Slot.Grade.Beginner ? row.SlotRateID_3 : row.SlotRateID_6);
					break;
				}

				// The first row whose running subtraction goes negative wins, so a row with zero
				// weight is never picked.
				if (rand < 0)
				{
					return row;
				}
				if (rand < before)
				{
					last = row;
				}
			}
			// The roll hit the upper bound: the last row with a weight; null when the table is
			// empty or all weights are zero.
			return last;
		}
	}
}
