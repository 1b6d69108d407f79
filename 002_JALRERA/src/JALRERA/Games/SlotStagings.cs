/*
 * Declares staging rows, which hold text lists for the start, the three stops and all-stop,
 * grouped by a Pattern string and weighted. LotteryGet keeps only the master rows of one pattern
 * and draws one of them by weight.
 */
using System.Collections.Generic;
using LitJson;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using JALRERA.Slot;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

namespace JALRERA.Games
{
	[System.Serializable]
	public class SlotStagingsRow
	{
		public string ID;
		public string Pattern;
		public List<string> Start;
		public List<string> Stop1;
		public List<string> Stop2;
		public List<string> Stop3;
		public List<string> AllStop;
		public int Weight;

		public override string ToString()
		{
			return string.Format("[SlotStagingsRow: ID={0}, Pattern={1}, Start={2}, Stop1={3}, Stop2={4}, Stop3={5}, AllStop={6}, Weight={7}]", ID, Pattern, Start, Stop1, Stop2, Stop3, AllStop, Weight);
		}
	}

	[System.Serializable]
	public class SlotStagings
	{
		public List<SlotStagingsRow> SlotStagingsRow;

		public SlotStagings() {}

		public SlotStagings(string json)
		{
			SlotStagings instance = JsonMapper.ToObject<SlotStagings>(json);
			SlotStagingsRow = instance.SlotStagingsRow;
		}

		public static List<SlotStagingsRow> Rows()
		{
			return Database<Manager.Database>.Instance.MasterData.SlotStagings;
		}

		public static List<SlotStagingsRow> Rows(string pattern)
		{
			return Rows().FindAll(row => row.Pattern == pattern);
		}

		public static SlotStagingsRow LotteryGet(string pattern)
		{
			List<SlotStagingsRow> rows = Rows(pattern);
			if (rows.Count > 0)
			{
				int total = 0;
				foreach (var row in rows)
				{
					total += row.Weight;
				}

				// The integer Range excludes its maximum, so rand runs from 0 to total-1. With
				// weights 2, 3 and 5, a rand of 4 becomes 2 and then -1, which picks the second
				// row.
				int rand = UnityEngine.Random.Range(0, total);
				foreach (var row in rows)
				{
					rand -= row.Weight;
					if (rand < 0)
					{
						return row;
					}
				}

			}

			// Returns null when no row matches the pattern, or when all weights are zero, since
			// rand then never drops below zero.
			return null;
		}
	}
}
