/*
 * Looks up summon character level rows in the master data; Find returns the first row with a
 * matching CharacterID, or null.
 */
using System.Collections.Generic;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UnityEngine;

namespace JALRERA.Games
{
	public static class SummonCharaLevels
	{
		public static List<SummonCharaLevel> Master()
		{
			return Database<Manager.Database>.Instance.MasterData.SummonCharaLevels;
		}

		public static SummonCharaLevel Find(int summonCharacterID)
		{
			return Master().Find(row => row.CharacterID == summonCharacterID);
		}
	}
}
