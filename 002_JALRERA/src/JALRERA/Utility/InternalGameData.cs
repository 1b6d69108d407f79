/*
 * Checks and clears saved game values in PlayerPrefs. A missing key passes validation, but a
 * stored DataType or Grade must be above zero, and SlotCount, Medal and SoulStone must not be
 * negative. Deletion removes these five keys plus Spirit, which validation does not check.
 */
using UniRx;
using UnityEngine;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Utility;

using Utage;

namespace JALRERA.Utility
{
	public static class InternalGameData
	{
		public static bool IsInternalDataValid()
		{
			if (PlayerPrefs.HasKey("DataType") && PlayerPrefs.GetInt("DataType") <= 0)
				return false;

			if (PlayerPrefs.HasKey("Grade") && PlayerPrefs.GetInt("Grade") <= 0)
				return false;

			if (PlayerPrefs.HasKey("SlotCount") && PlayerPrefs.GetInt("SlotCount") < 0)
				return false;

			if (PlayerPrefs.HasKey("Medal") && PlayerPrefs.GetInt("Medal") < 0)
				return false;

			if (PlayerPrefs.HasKey("SoulStone") && PlayerPrefs.GetInt("SoulStone") < 0)
				return false;

			return true;
		}

		public static void DeleteInternalData()
		{
			PlayerPrefs.DeleteKey("DataType");
			PlayerPrefs.DeleteKey("Grade");
			PlayerPrefs.DeleteKey("SlotCount");
			PlayerPrefs.DeleteKey("Medal");
			PlayerPrefs.DeleteKey("SoulStone");
			PlayerPrefs.DeleteKey("Spirit");
		}
	}
}
