/*
 * Checks whether a playback reward is available for a reward type and claims it. A claim writes
 * the server's reply into the local save data held by Database.Instance. Every call posts the uid
 * and the numeric reward type id. The check comes in two forms that differ only in which POST
 * helper they use. The claim refreshes a different set of save-data sections depending on the
 * reward type.
 */
using System;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities.Extends;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using Database = JALRERA.Manager.Database;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class Reward
    {
        private const string RewardPlayBackPath = "rewardApis/checkPlayBack";

        private const string RewardBackPresentPath = "rewardApis/playbackPresent";

        private const string GetUserSaveDataPath = "userApis/getRewardUserData";

        private IAuthenticationToken _authenticationToken;

        public Reward(IAuthenticationToken authenticationToken) { _authenticationToken = authenticationToken; }

        /// <summary>
        /// These explicit values are sent through ToInt() as reward_type_id, so renumbering a
        /// member changes what the request carries.
        /// </summary>
        public enum RewardTypeEnum
        {
            BuyItemMovePlayBack = 1,

            GachaMoviePlayBack = 2,

            SlotPlayBack = 3,
        }

        /// <summary>
        /// バックプレゼントがあるか確認
        /// </summary>
        public IObservable<Unit> CheckPlayBackAsObservable(RewardTypeEnum rewardTypeEnum)
        {
            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            form.AddField("reward_type_id", rewardTypeEnum.ToInt());

            // Emits a single Unit once the success check passes; the response body is discarded,
            // so no local data changes.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(RewardPlayBackPath), form)
                .CheckApiResultSuccessObservable()
                .AsUnitObservable();
        }

        /// <summary>
        /// バックプレゼントがあるか確認
        /// </summary>
        public IObservable<Unit> CheckPlayBackNoDialogAsObservable(RewardTypeEnum rewardTypeEnum)
        {
            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            form.AddField("reward_type_id", rewardTypeEnum.ToInt());

            // Same request as CheckPlayBackAsObservable, but sent through the NonHud POST helper.
            return Method.PostMethodConnectionNonHudAsObservable(Method.GetApiURL(RewardPlayBackPath), form)
                .CheckApiResultSuccessObservable()
                .AsUnitObservable();
        }

        /// <summary>
        /// バックプレゼントを渡す
        /// </summary>
        public IObservable<Unit> PlayBackPresentAsObservable(RewardTypeEnum rewardTypeEnum)
        {
            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            form.AddField("reward_type_id", rewardTypeEnum.ToInt());

            // Item-purchase rewards also refresh the present box, so this branch converts four
            // sections instead of three.
            if (rewardTypeEnum == RewardTypeEnum.BuyItemMovePlayBack)
            {
                return Method.PostMethodConnectionAsObservable(Method.GetApiURL(RewardBackPresentPath), form)
                    .CheckApiResultSuccessObservable()
                    .TimeCheatErrorDialogObservable()
                    .SelectMany(s =>
                    {
                        // WhenAll waits until every section has finished converting before it
                        // emits, and each conversion reads the same response string s.
                        return Observable.WhenAll(
                                Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                                Database.Instance.SaveData.UserRewardData.JsonConvertAsObservable(s),
                                Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s),
                                Database.Instance.SaveData.UserRewardItemData.JsonConvertAsObservable(s))
                            .AsUnitObservable();
                    });
            }
            else
            {
                return Method.PostMethodConnectionAsObservable(Method.GetApiURL(RewardBackPresentPath), form)
                    .CheckApiResultSuccessObservable()
                    .TimeCheatErrorDialogObservable()
                    .SelectMany(s =>
                    {
                        // Slot rewards update the game data section, and the other types update
                        // the reward item data. For example, GachaMoviePlayBack converts BaseData,
                        // UserRewardData and UserRewardItemData, while SlotPlayBack converts
                        // BaseData, UserRewardData and UserGameData.
                        return Observable.WhenAll(
                            Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                            Database.Instance.SaveData.UserRewardData.JsonConvertAsObservable(s),
                            rewardTypeEnum == RewardTypeEnum.SlotPlayBack
                                ? Database.Instance.SaveData.UserGameData.JsonConvertAsObservable(s)
                                : Database.Instance.SaveData.UserRewardItemData.JsonConvertAsObservable(s));
                    });
            }
        }
    }
}
