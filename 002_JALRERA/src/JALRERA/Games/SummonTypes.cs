/*
 * Summon types come from the master data, and Find returns the first type with the given ID, or
 * null.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using UnityEngine;

namespace JALRERA.Games
{
	[System.Serializable]
	public class SummonType
	{
		public int ID;
		public string Name;

		public bool IsBalance() { return this.ID == 3; }

		/// <summary>
		/// ID 1 maps to orange and 2 to blue; every other ID, including 3, which IsBalance checks,
		/// maps to green.
		/// </summary>
		public Color Color()
		{
			switch (this.ID)
			{
				case 1: return Utility.Colors.orange;
				case 2: return UnityEngine.Color.blue;
				default: return UnityEngine.Color.green;
			}
		}
	}

	public static class SummonTypes
	{
		public static List<SummonType> Master()
		{
			return Database<Manager.Database>.Instance.MasterData.SummonTypes;
		}

		public static SummonType Find(int typeID)
		{
			return Master().Find(row => row.ID == typeID);
		}
	}
}
