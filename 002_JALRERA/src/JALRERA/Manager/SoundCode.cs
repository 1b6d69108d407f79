/*
 * Maps sound constants to the string keys used to look up background music, system, slot, gacha,
 * item and story effects, and a looping reel sound. The groups are only naming conventions; every
 * value is a plain string. These are const fields, so their values are compiled into every caller,
 * and changing a value needs those callers rebuilt.
 */
using UnityEngine;
using UniRx;

namespace JALRERA.Manager
{
	/// <summary>
	/// サウンド ID 管理クラス
	/// レギュレーションと合わせて変更してください。
	/// </summary>
	public class SoundCode
	{
		//BGM
		public const string BGM_Home = "Home";
		public const string BGM_Slot = "Slot";
		public const string BGM_Hell = "Hell";
		public const string BGM_Story = "Story";
		public const string BGM_Field = "Field";
		/// <summary>
		/// The constant name and its value differ here, so search by the string value when tracing
		/// which sound plays.
		/// </summary>
		public const string BGM_Change = "LittleDevilChance";

		//SE_System
		public const string SE_System_OK = "OK";
		public const string SE_System_Cancel = "Cancel";
		public const string SE_System_Select = "Select";
		public const string SE_KeybordType = "KeybordType";
		
		//SE_Slot
		public const string SE_Slot_MagicCircleLamp = "Slot_MagicCircleLamp";
		public const string SE_Slot_Start = "Slot_Start";
		public const string SE_Slot_Stop = "Slot_Stop";
		public const string SE_Slot_Door = "Slot_Door";
		public const string SE_Slot_Charge = "Slot_Charge";
		public const string SE_Slot_PlayerDamage = "Slot_PlayerDamage";
		public const string SE_Slot_PlayerCutIn = "Slot_PlayerCutIn";
		public const string SE_Slot_SummonsCutIn = "Slot_SummonsCutIn";
		//当たり役
		public const string SE_Slot_Grimore = "Slot_Grimore";
		public const string SE_Slot_Sword = "Slot_Sword";
		public const string SE_Slot_Wand = "Slot_Wand";
		public const string SE_Slot_Stone = "Slot_Stone";
		public const string SE_Slot_Medal = "Slot_Medal";
		public const string SE_Slot_SoulStone = "Slot_SoulStone";
		public const string SE_Slot_Magic = "Slot_Magic";
		public const string SE_Slot_Summons = "Slot_Summons";
		
		//SE_Gacha
		public const string SE_Gacha_In = "GachaIn";
		public const string SE_Gacha_Start = "GachaStart";
		public const string SE_Gacha_Jingle = "GachaJingle";
		
		//SE_Item
		public const string SE_Item_TimeSmooth = "ItemTimeSmooth";
		
		//SE_Story
		public const string SE_Talk_Selected = "TalkSelected";
		public const string SE_Effect_Story_Button = "EffectStoryButton";

		//Loop SE
		public const string LoopSE_Slot_ReelRoll = "ReelRoll";
	}
}
