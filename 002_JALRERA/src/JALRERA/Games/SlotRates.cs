/*
 * Declares slot-rate master rows, each with an ID, a rate and a rotate count, and a wrapper that
 * holds a list of them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PrimeFramework.Semantic;
using JALRERA.Manager;

namespace JALRERA.Games
{
	[System.Serializable]
	public class SlotRatesRow
	{
		public string ID;
		public int Rate;
		public int Rotate;
	}

	[System.Serializable]
	public class Rates
	{
		public List<SlotRatesRow> RatesRow;

		public Rates() {}

		/// <summary>
		/// Maps the JSON with LitJson and keeps only the parsed row list.
		/// </summary>
		public Rates(string json)
		{
			Rates instance = JsonMapper.ToObject<Rates>(json);
			RatesRow = instance.RatesRow;
		}

		public static List<SlotRatesRow> Rows()
		{
			return Database<Manager.Database>.Instance.MasterData.SlotRates;
		}
	}
}
