using System;
using System.Collections.Generic;
using LitJson;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UnityEngine;

namespace JALRERA.Games
{
	[System.Serializable]
	public class SummonCharactersRow
	{
		public int ID;
		public int Rare;
		public string Name;
		public int TypeID;
		public string Description;
		public string Skill;

		private SummonType _type;

		public bool IsBalanceType() { return this.GetSummonType().IsBalance(); }

		/// <summary>
		/// The type is looked up once and cached, but a null result is looked up again on each
		/// call.
		/// </summary>
		public SummonType GetSummonType()
		{
			return this._type ?? (this._type = SummonTypes.Find(this.TypeID));
		}

		/// <summary>
		/// Without a save row (not owned) or without EndDays the end time is treated as unbounded.
		/// </summary>
		public DateTime WorkingTimeDate()
		{
			var data = SummonCharacters.FindSaveData(ID);
			if (data != null && data.EndDays != null)
			{
				return SummonCharacters.FindSaveData(ID).EndDateTime();
			}
			else{
				return DateTime.MaxValue;
			}
		}

		/// <summary>
		/// No bonus (0) without a save row (not owned).
		/// </summary>
		public double BonusDate()
		{
			var data = SummonCharacters.FindSaveData(ID);
			return data != null ? data.BonusRate() : 0;
		}

		/// <summary>
		/// Rare 1 and 2 map to 1, 3 and 4 map to 2, and 5 and above map to 3.
		/// </summary>
		public int TreasureRare()
		{
			return (this.Rare <= 2) ? 1 : (this.Rare <= 4) ? 2 : 3;
		}
	}

	public static class SummonCharacters
	{
		public static List<SummonCharactersRow> Master()
		{
			return Database<Manager.Database>.Instance.MasterData.SummonCharacters;
		}

		public static SummonCharactersRow FindMaster(int summonId)
		{
			return Master().Find(row => row.ID == summonId);
		}

		public static List<UserSummonDataRow> SaveData()
		{
			return Database<Manager.Database>.Instance.SaveData.UserSummonData;
		}

		/// <summary>
		/// Returns null when the save data has no row for this summon.
		/// </summary>
		public static UserSummonDataRow FindSaveData(int summonId)
		{
			return SaveData().Find(row => row.SummonID == summonId);
		}
	}
}
