/*
 * Static checks for slot unlocks and start conditions. Unlock flags are stored in PlayerPrefs as
 * 1, under a key built from the grade name or the rate's money amount. Beginner and Rate._100
 * always count as unlocked. The CanRelease methods report that the level requirement is met and
 * the item is not yet unlocked. CheckStartSlot checks the beginner spin allowance and the money
 * against the selected rate.
 */
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Slot
{
    /// <summary>
    /// スロットの状態
    /// </summary>
    public static class State
    {
        /// <summary>
        /// リリースされていない項目があるか？
        /// </summary>
        /// <returns>trueの場合リリースされていない項目があり</returns>
        public static bool CanRelease()
        {
            // True if at least one of the Senior grade, Rate._1000 or Rate._10000 can be newly
            // unlocked.
            return CanReleaseGrade(Grade.Senior)
                || CanReleaseRate(Rate._1000)
                || CanReleaseRate(Rate._10000);
        }

        /// <summary>
        /// スロットのグレートがリリースされているか？
        /// </summary>
        /// <param name="grade">グレード</param>
        /// <returns>trueの場合リリースされている</returns>
        public static bool IsReleaseGrade(Grade grade)
        {
            // For example, the key for Senior is "PlayerPrefsKey_IsReleaseSenior", and it counts
            // as unlocked only when it holds 1.
            return grade == Grade.Beginner || 
                   UnityEngine.PlayerPrefs.GetInt($"PlayerPrefsKey_IsRelease{grade:G}", 0) == 1;
        }

        /// <summary>
        /// グレードをリリースしたことを設定する
        /// </summary>
        /// <param name="grade">グレード</param>
        public static void ReleasedGrade(Grade grade)
        {
            UnityEngine.PlayerPrefs.SetInt($"PlayerPrefsKey_IsRelease{grade:G}", 1);
        }

        /// <summary>
        /// グレベルによる
        /// </summary>
        /// <param name="grade"></param>
        /// <returns></returns>
        public static bool CanReleaseGrade(Grade grade)
        {
            // Senior needs IsOverCharaScenarioLevel(10) and must not already be unlocked. Every
            // other grade returns true.
            if(grade == Grade.Senior)
                return Database<Manager.Database>.Instance.SaveData.IsOverCharaScenarioLevel(10) 
                    && !IsReleaseGrade(grade);
            return true;
        }

        /// <summary>
        /// レートをリリースしたことを設定する
        /// </summary>
        /// <param name="rate">レート</param>
        public static void ReleasedRate(Rate rate)
        {
            // The key uses the money amount, so Rate._1000 writes "PlayerPrefsKey_IsRelease1000".
            // It shares the same prefix as the grade keys.
            UnityEngine.PlayerPrefs.SetInt($"PlayerPrefsKey_IsRelease{RateToMoney(rate)}", 1);
        }

        /// <summary>
        /// レートをリリースしている場合はTrue
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        public static bool IsReleaseRate(Rate rate)
        {
            return rate == Rate._100  || 
                UnityEngine.PlayerPrefs.GetInt($"PlayerPrefsKey_IsRelease{RateToMoney(rate)}", 0) == 1;
        }

        /// <summary>
        /// レートによる
        /// </summary>
        /// <param name="rate">レート</param>
        /// <returns></returns>
        public static bool CanReleaseRate(Rate rate)
        {
            switch (rate)
            {
                case Rate._1000:
                    // The level thresholds are 30 for Rate._1000 and 50 for Rate._10000. Any other
                    // rate returns true.
                    return Database<Manager.Database>.Instance.SaveData.IsOverCharaScenarioLevel(30) && !IsReleaseRate(rate);
                case Rate._10000:
                    return Database<Manager.Database>.Instance.SaveData.IsOverCharaScenarioLevel(50) && !IsReleaseRate(rate);
            }
            return true;
        }


        /// <summary>
        /// チェックを開始する
        /// </summary>
        /// <returns>開始できない場合はError数値を返す</returns>
        public static PlayErrorState CheckStartSlot()
        {
            // The spin allowance is checked before money, and it limits only Beginner.
            if (SlotScene.SelectedGrade == Grade.Beginner && Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount <= 0)
                return PlayErrorState.TodayRotateLimitOver;

            // Money below the stake returns EnoughMoney. For example, 999 at Rate._1000 fails,
            // while exactly 1000 passes.
            if (Database<Manager.Database>.Instance.SaveData.BaseData.Money < RateToMoney(SlotScene.SelectedRate))
                return PlayErrorState.EnoughMoney;
            
            return PlayErrorState.Success;
        }

        /// <summary>
        /// スロットのレートを金額に変換
        /// </summary>
        /// <param name="rate">レート</param>
        /// <returns>金額を返します</returns>
        public static int RateToMoney(Rate rate)
        {
            switch (rate)
            {
                case Rate._100:     return 100;
                case Rate._1000:    return 1000;
                case Rate._10000:   return 10000;
            }
            // A rate with no case gives 0, so its money check always passes and its unlock key
            // ends in 0.
            return 0;
        }
    }
}
