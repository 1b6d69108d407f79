/*
 * Identifies a chapter of a character's story. It reads master and save data to tell whether that
 * chapter is open, whether it has a premium route and whether that route is unlocked.
 */
using System.Linq;
using UnityEngine;

namespace JALRERA.Games
{
	public struct CharaStoryData
	{
		public int Chapter;
		public int CharacterID;

		public CharaStoryData(int charaId, int chapter)
		{
			this.CharacterID = charaId;
			this.Chapter = chapter;
		}

		public bool IsEmpty()
		{
			// The default struct (0, 0) counts as empty, and the story rows and detail ignore such
			// a value.
			return CharacterID <= 0 || Chapter <= 0;
		}

		public CharactersRow CharacterRow()
		{
			return Characters.FindMaster(CharacterID);
		}

		public UserCharaDataRow CharacterData()
		{
			return Characters.FindSaveData(CharacterID);
		}

		public bool IsReleased()
		{
			var charaData = CharacterData();
			// Released only before the chapter the saved scenario level is on. With saved chapter
			// 3, chapters 1 and 2 are released; with no save data, nothing is.
			return charaData != null && Chapter < charaData.ScenarioLevelsRow().Chapter;
		}

		public bool IsPremium()
		{
			// Premium when any special still of this character is tied to this chapter.
			var premiumChapters = CharaStills.MasterRows(CharacterID).FindAll(row => row.IsSpecial).Select(row => row.Chapter);
            return premiumChapters.Contains(Chapter);
        }

		public bool IsPremiumReleased()
		{
			// 解放済み
			var charaData = CharacterData();
			return charaData != null && IsPremium() && charaData.IsPremiumReleased(CharaStills.GetPremiumStillID(CharacterID, Chapter));
		}
	}
}
