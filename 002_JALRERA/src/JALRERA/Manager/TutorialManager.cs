using UnityEngine;


namespace JALRERA.Manager
{
    using JALRERA.UI;
    using JALRERA.Games;

    public static class TutorialManager
    {
        const string TutorialKey = "TutorialKey";

        [System.Serializable]
        public enum Index
        {
            /// <summary>
            /// Values are stored in PlayerPrefs, so renumbering existing entries would move saved
            /// progress to another step.
            /// </summary>
            Introduction            = 0,
            /// <summary>
            /// A fresh install starts here; the prologue talk plays at it.
            /// </summary>
            Prologue                = Introduction,
            HomeGacha               = 1,   Gacha      = 2,
			Area                    = 3,   
						HomeSummons             = 4,   Summons    = 5,
						HomeTapGame             = 6,   TapGame    = 7,
						HomeHell                = 8,   HellGate   = 9,   Hell = 10,
						HomeShop                = 11,  Shop       = 12,
			HomeBattle              = 13,  BattleEntrance = 14, Battle = 15,
            HomeFinish              = 16,
            /// <summary>
            /// Server money and character tickets show once CurrentIndex is past these steps: from
            /// the tap game (where money is first earned) and from the hell gate (where a ticket is
            /// first needed).
            /// </summary>
            Money                   = HomeTapGame,
            CharaTicket             = HomeHell,
            /// <summary>
            /// Complete is int.MaxValue so that it ranks after every step regardless of how many
            /// are added.
            /// </summary>
            Complete                = int.MaxValue
        }
        public static Index CurrentIndex 
        {            
            // A missing key reads as 0, meaning Introduction.
            get{ return (Index)PlayerPrefs.GetInt(TutorialKey, 0); }
            set { 
            	// Each change is reported to analytics before it is saved, even when the value is
            	// unchanged.
            	AnalyticsManager.TutorialScene(value.ToString("G"));

            	PlayerPrefs.SetInt(TutorialKey, (int)value); 
            }
        }

        public static bool CurrentEqual(Index index)
        {
            return CurrentIndex == index;
        }

        public static bool IsCompleted
        {
            get { return CurrentIndex == Index.Complete; }
        }
    }
}
