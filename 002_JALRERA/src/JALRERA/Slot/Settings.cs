/*
 * Tracks one slot session: the chosen grade and rate, the spin count, the spirit, soul stones and
 * medals won since the last report, the auto-play state and the current LotterySystem draw. Play
 * debits the stake and Rotation counts a spin. Lottery draws a result, Stop advances auto-play,
 * and PlayTemporarilySaved or RewardsFixed credit the result. The caller sets the order of these
 * calls. Money, gacha tickets, free dia and the beginner spin allowance live in the shared
 * Database save data and are changed here alongside the local tallies. SavePayOffAsObservable
 * reports the tallies to the server and subtracts whatever it sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;

namespace JALRERA.Slot
{
    /// <summary>
    /// <para>スロットのセッティング</para>
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Because LotterySystem is a struct held in a field, Lottery below updates it in place.
        /// Reading it into a local variable would only change a copy.
        /// </summary>
        public LotterySystem LotterySystem;
        public Grade Grade ;
        public Rate Rate ;
        /// <summary>
        /// 敵キャラ
        /// </summary>
        public SlotStagingController.EnemyIndex Enemy;
        /// <summary>
        /// 開始日付
        /// </summary>
        public string StartDate;
        /// <summary>
        /// 回転数
        /// </summary>
        public int Rotate;
        /// <summary>
        /// 今回の獲得ソウルストーン
        /// </summary>
        public int SoulStone;
        /// <summary>
        /// 今回の獲得スピリット
        /// </summary>
        public int Spirit;
        /// <summary>
        /// 獲得したメダル
        /// </summary>
        public int Medal;
        /// <summary>
        /// IsAuto is true while auto-play runs, and AutoPlayCount is the number of spins left for
        /// non-beginners. isPauseAutoPlay marks a run paused by PauseAutoPlay, so that only such a
        /// run can be resumed. Stop sets UseAutoPlay to true only on the stop where auto-play ran
        /// out.
        /// </summary>
        public bool IsAuto;
        public int AutoPlayCount;
        bool isPauseAutoPlay;
        public bool UseAutoPlay = false;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="grade">グレード</param>
        /// <param name="rate">レート</param>
        public Settings(Grade grade = Grade.Beginner, Rate rate = Rate._100)
        {
            Grade = grade;
            Rate = rate;
            Rotate = 0;
            IsAuto = false;
            StartDate = DateTimes.TodayShortString;

            SoulStone = 0;
            Spirit = 0;
            Medal = 0;
            LotterySystem = new LotterySystem();
            Enemy = SlotStagingController.EnemyIndex.None;
        }

        /// <summary>
        /// 回転数が50の倍数
        /// </summary>
        public bool IsHarfRotated { get { return Rotate % 50 == 0; } }
        /// <summary>
        /// ソウルストーンを取ったか
        /// </summary>
        public bool IsGotSoulStone { get { return 0 < SoulStone; } }
        /// <summary>
        /// 初級者か？
        /// </summary>
        public bool IsBegginer { get { return Grade == Grade.Beginner; } }
        /// <summary>
        /// スピリットがなくなった場合
        /// </summary>
        public bool IsEmptySpirit { get { return Database<Manager.Database>.Instance.SaveData.BaseData.Money - RateSpirit < 0; } }
        /// <summary>
        /// 初心者が回転数による回数制限を超えた場合
        /// </summary>
        public bool IsBegginerLimmitOver { get { return IsBegginer && Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount <= 0; } }
        /// <summary>
        /// 選択中のレートのスピリットを取得
        /// </summary>
        public int RateSpirit { get { return Rate == Rate._100 ? 100 : Rate == Rate._1000 ? 1000 : 10000; } }
        /// <summary>
        /// 選択中のレートに準じた払出量のスピリットを取得
        /// </summary>
        public int PayoutSpirit
        {
            // The payout is the row's Payout times the stake. For example, Payout 5 at Rate._1000
            // gives 5000. Summons outside Beginner is multiplied by ten, so the same Payout 5
            // would give 50000.
            get
            {
                switch (LotterySystem.Pattern)
                {
                    // 払出なし
                    case Pattern.Medal:
                    // These patterns are rewarded with item counts in PlayTemporarilySaved and
                    // RewardsFixed, not with spirit.
                    case Pattern.SoulStone:
                    case Pattern.Empty:
                        return 0;

                    default:
                        var patternRow = SlotPatterns.Rows().Find(row => row.Type == LotterySystem.Pattern.ToString("G"));
                        int payout = patternRow.Payout * RateSpirit;
                        if (IsBegginer == false && LotterySystem.Pattern == Pattern.Summons)
                        {
                            payout *= 10;
                        }
                        return payout;
                }
            }
        }

        /// <summary>
        /// Picks with RandomGet from the grade's four enemies, leaving out the current enemy, so
        /// the same enemy is never drawn twice in a row. Starting from None, all four are
        /// candidates. The Beginner list and the other list share no enemy.
        /// </summary>
        public void LotteryEnemy()
        {
            var enemys =
                Grade == Grade.Beginner
                    ? new List<SlotStagingController.EnemyIndex>
                    {
                        SlotStagingController.EnemyIndex.Cat,
                        SlotStagingController.EnemyIndex.Ghost,
                        SlotStagingController.EnemyIndex.Mashroom,
                        SlotStagingController.EnemyIndex.Owl
                    }
                    : new List<SlotStagingController.EnemyIndex>
                    {
                        SlotStagingController.EnemyIndex.Ogre,
                        SlotStagingController.EnemyIndex.Witch,
                        SlotStagingController.EnemyIndex.Panda,
                        SlotStagingController.EnemyIndex.Dragon
                    };
                
            Enemy = enemys
                .FindAll(enemy => Enemy != enemy)
                .RandomGet();
        }

        public void Play()
        {
            // Spirit is a net tally for the session, so a losing spin at Rate._100 lowers it by
            // 100, and it can go below zero. The same stake also leaves the saved Money.
            Spirit -= RateSpirit;
            Database<Manager.Database>.Instance.SaveData.BaseData.Money -= RateSpirit;
        }

        /// <summary>
        /// 一時保存ができるプレイ
        /// </summary>
        public void PlayTemporarilySaved()
        {
            // Each outcome is credited twice, to the session tally and to the saved BaseData.
            // Medal adds a gacha ticket, SoulStone adds a free dia, and every other pattern adds
            // PayoutSpirit to Money.
            switch (LotterySystem.Pattern)
            {
                // 払出なし
                case Pattern.Empty:
                    break;

                case Pattern.Medal:
                    Medal++;
                    Database<Manager.Database>.Instance.SaveData.BaseData.GachaTicket++;
                    break;

                case Pattern.SoulStone:
                    SoulStone++;
                    Database<Manager.Database>.Instance.SaveData.BaseData.DiaFree++;
                    break;

                default:
                    Spirit += PayoutSpirit;
                    Database<Manager.Database>.Instance.SaveData.BaseData.Money += PayoutSpirit;
                    break;
                    
            }
            
            // 一時保存
            UnityEngine.PlayerPrefs.SetInt("DataType"               , 2                    );  // 一時保存タイプ（スロットはType == 2)
            // Grade is stored as 1 for Beginner and 2 for every other grade, which is the same
            // coding as slotType in SavePayOffAsObservable.
            UnityEngine.PlayerPrefs.SetInt("Grade"                  , IsBegginer ? 1 : 2     );
            UnityEngine.PlayerPrefs.SetInt("SlotCount"              , Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount);
            UnityEngine.PlayerPrefs.SetInt("Medal"                  , Medal                 );
            UnityEngine.PlayerPrefs.SetInt("SoulStone"              , SoulStone             );
            UnityEngine.PlayerPrefs.SetInt("Spirit"                 , Spirit                );
            // 20回に一回Save
            if (Rotate % 20 == 0)
            {
                // The values above are set on every call, but Save writes them out only when
                // Rotate is a multiple of 20, including 0.
                UnityEngine.PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 自動プレイの開始
        /// </summary>
        public void StartAutoPlay()
        {
            IsAuto = true;
            isPauseAutoPlay = false;
            if(IsBegginer == false)
            {
                // Non-beginners get a fixed run of 100 spins, or 10 in debug builds. Beginners run
                // for as long as their remaining spin allowance lasts.
                AutoPlayCount = AppSettings.IsDebugBuild ? 10 : 100;
            }
            else
            {
                AutoPlayCount = Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount;
            }
        }
        
        /// <summary>
        /// 自動プレイの一時停止
        /// </summary>
        public void PauseAutoPlay()
        {
            // Pausing applies only outside Beginner. A beginner's auto run cannot be paused by
            // this method.
            if (IsBegginer == false && IsAuto)
            {
                isPauseAutoPlay = true;
                IsAuto = false;
            }
        }
        
        /// <summary>
        /// 自動プレイの再開
        /// </summary>
        public void ResumeAutoPlay()
        {
            // Resumes only a run that PauseAutoPlay paused. A run that ended because its count
            // reached zero stays off.
            if (IsBegginer == false && isPauseAutoPlay)
            {
                isPauseAutoPlay = false;
                IsAuto = true;
            }
        }
        
        /// <summary>
        /// 抽選（並列処理も考慮する場合、演出やBGMの再生は別に行うこと）
        /// </summary>
        public void Lottery()
        {
            LotterySystem.Lottery(Grade, Rate);
        }

        /// <summary>
        /// 固定報酬（メダル・図鑑・ソウルストーン）の配布 
        /// </summary>
        public int RewardsFixed(Pattern type)
        {
            // Changes only the session tallies, never the saved data. Medal and SoulStone add one
            // each and return 0, and Empty returns 0. Every other pattern, Magic and Summons
            // included, adds its payout to Spirit and returns that payout.
            switch (type)
            {
                /// メダル
                case Pattern.Medal:
                    Medal++;
                    break;


                /// ソウルストーン
                case Pattern.SoulStone:
                    SoulStone++;
                    break;
                    
                case Pattern.Empty:
                    break;

                /// 図鑑
                case Pattern.Magic:
                case Pattern.Summons:
                default :
                    // 払い出しされるレートは10倍
                    var patternRow = SlotPatterns.Rows().Find(row => row.Type == type.ToString("G"));
                    // Same formula as PayoutSpirit, but applied to the given type instead of the
                    // drawn pattern.
                    int payout = patternRow.Payout * RateSpirit;
                    if (IsBegginer == false && type == Pattern.Summons)
                    {
                        payout *= 10;
                    }
                    
                    Spirit += payout;
                    return payout;
            }
            return 0;
        }

        /// <summary>
        /// 払い出しを保存する
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> SavePayOffAsObservable()
        {
            UnityEngine.Debug.Log($"回転数:{Rotate}");
            UnityEngine.Debug.Log($"残回転数:{Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount}");
            UnityEngine.Debug.Log($"ダイア:{SoulStone}");
            UnityEngine.Debug.Log($"スピリット:{Spirit}");
            // Only gacha medals go as items. This list and its Medal count are built when the
            // method is called, not when the result is subscribed.
            var getItemData = new System.Collections.Generic.List<MiniGameItemData> { new MiniGameItemData() { ItemId = (int)ItemID.GachaMedal, GetCount = Medal } };

            UnityEngine.Debug.Log($"ガチャコイン:{Medal}");
            // The slot type is 1 for Beginner and 2 for any other grade.
            int slotType = 1;
            if (IsBegginer == false)
            {
                slotType = 2;
            }
            // Observable.Create defers the work, so nothing is sent until subscription. Each
            // subscription sends the soul stone and spirit values as they stand at that moment.
            return Observable.Create<Unit>
            (observer =>
            {
                // What the server has taken leaves the session's tallies, so a later report (after
                // the 50-spin settlement or the reward-movie continue) sends only what came after.
                int soulStone = SoulStone, spirit = Spirit;
                // Waits for authentication, then sends the tallies and the current spin allowance
                // in one call. On each success the sent amounts are subtracted. The medal amount
                // subtracted is the one captured when the method was called.
                return ApiManager.AuthAsObservable.SelectMany(api => api.Item.CollectiveReceiptItemDataAsObservable(MiniGameType.Slot, soulStone, spirit, getItemData, slotType, Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount))
                    .Do(_ => { SoulStone -= soulStone; Spirit -= spirit; Medal -= getItemData[0].GetCount; })
                    .Subscribe(observer);
            });
            
        }
        
        /// <summary>
        /// 回した時に実行
        /// </summary>
        public void Rotation()
        {
            // Only beginners use up their spin allowance, one per spin. Other grades only raise
            // Rotate.
            Rotate++;
            if (IsBegginer)
                Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount--; // 初心者モード時のみ回転数制限を使う
        }

        /// <summary>
        /// ストップ時に呼ぶ
        /// </summary>
        public void Stop()
        {
            // A non-beginner auto run counts down once per stop: a run started at 100 ends on the
            // 100th stop. A beginner's auto run ends on the stop where the allowance, already
            // lowered by Rotation, is zero.
            UseAutoPlay = false;
            if (IsBegginer == false && IsAuto)
            {
                AutoPlayCount--;
                if (AutoPlayCount == 0)
                {
                    IsAuto = false;
                    UseAutoPlay = true;
                }
            }
            else if (IsAuto && Database<Manager.Database>.Instance.SaveData.UserGameData.SlotCount == 0)
            {
                IsAuto = false;
                UseAutoPlay = true;
            }
        }

        /// <summary>
        /// ソウルストーン獲得状態を初期化する
        /// </summary>
        public void ResetSoulStone()
        {
            // Clears only the soul-stone tally. Spirit and Medal keep their values.
            SoulStone = 0;
        }

        public override string ToString()
        {
            return $"グレード：[{Grade:G}]\tレート　：[{Rate:G}]\n回転数　：[{Rotate:#,0}]\t\tオート　：[{IsAuto}]";
        }
    }
}
