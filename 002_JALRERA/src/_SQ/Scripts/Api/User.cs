/*
 * Fetches and saves the signed-in user's server-side data. Each fetch method sends a GET with the
 * uid as a query parameter, checks the result, and hands the raw response to an IDataContent the
 * caller supplies, so the caller decides which part of the save data gets filled.
 * GetSaveDataAsObservable fetches everything in one request and gives the same response to every
 * save-data section. The POST methods send uid-tagged forms and then either discard the reply or
 * write it into the character or game data held by Database.Instance.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using Database = JALRERA.Manager.Database;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class User
    {
        /// <summary>
        /// These paths are passed to Method.GetApiURL. The reward path is the same as Reward's
        /// GetUserSaveDataPath, and the present path is the same as UserPresent's GetUserPresent.
        /// </summary>
        private const string BaseUserData = "userApis/getBaseUserData";

        private const string CharacterUserData = "userApis/getCharacterUserData";

        private const string PresentUserData = "userApis/getPresentUserData";

        private const string ItemUserData = "userApis/getItemUserData";

        private const string SummonUserData = "userApis/getSummonUserData";

        private const string AreaUserData = "userApis/getAreaUserData";

        private const string RewardUserData = "userApis/getRewardUserData";

        private const string GameUserData = "userApis/getGameUserData";

        private const string EnqueteUserData = "userApis/getEnqueteUserData";

        private const string SettingAvatarData = "saveApis/settingAvatar";

        private const string CheckSlotPath = "apis/checkSlot";

        /// <summary>
        /// Set once in the constructor; each method reads the uid from it when it builds its
        /// request.
        /// </summary>
        private readonly IAuthenticationToken _authenticationToken;

        private const string UserEdit = "apis/userEdit";

        private const string SetUserData = "saveApis/saveUserData";

        private const string GetUserData = "apis/getSaveData";

        public User(IAuthenticationToken authenticationToken) { _authenticationToken = authenticationToken; }

        /// <summary>
        /// ベースユーザーデータのフェッチ
        /// </summary>
        public IObservable<Unit> BaseUserDataAsObservable(IDataContent content)
        {
            // The returned observable completes when content has finished converting the response
            // string; what gets written depends entirely on the IDataContent passed in.
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(BaseUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// キャラユーザーデータのフェッチ
        /// </summary>
        public IObservable<Unit> CharacterUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(CharacterUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// プレゼントBOXユーザーのを取得
        /// </summary>
        public IObservable<Unit> PresentUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(PresentUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// アイテムユーザーデータの取得
        /// </summary>
        public IObservable<Unit> ItemUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(ItemUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// 召喚ユーザーデータの取得
        /// </summary>
        public IObservable<Unit> SummonUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(SummonUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// エリアユーザーデータの取得
        /// </summary>
        public IObservable<Unit> AreaUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(AreaUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// 報酬ユーザーデータの取得
        /// </summary>
        public IObservable<Unit> RewardUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(RewardUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// Game user data fetch, following the same GET-then-convert pattern as the methods around
        /// it.
        /// </summary>
        public IObservable<Unit> GameUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(GameUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// アンケートの取得
        /// </summary>
        public IObservable<Unit> EnqueteUserDataAsObservable(IDataContent content)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(EnqueteUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s => content.JsonConvertAsObservable(s));
        }

        /// <summary>
        /// 一部のユーザーデータの保存
        /// </summary>
        public IObservable<Unit> SaveUserDataAsObservable(BaseData data = null)
        {
            // When no BaseData is passed, the one currently held in Database.Instance's save data
            // is sent.
            var baseData = data ?? Database.Instance.SaveData.BaseData;

            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            // A null or empty name is sent as string.Empty, so the name field is always present in
            // the form.
            form.AddField("name", string.IsNullOrEmpty(baseData.Name) ? string.Empty : baseData.Name);
            // The tutorial flag is sent as 1 or 0 because AddField has no bool overload.
            form.AddField("tutorial_flg", baseData.TutorialCompleted ? 1 : 0);
            form.AddField("character_id", baseData.CharacterId);
            form.AddField("dia_toll", baseData.DiaToll);
            form.AddField("dia_free", baseData.DiaFree);
            // Money is a long, so it is sent as a string, the same way as the scenario money
            // field.
            form.AddField("money", baseData.Money.ToString());
            form.AddField("money_level", baseData.MoneyLevel);
            form.AddField("chara_ticket", baseData.CharacterTicket);

            form.AddField("os_id", baseData.OsId);
            form.AddField("app_ver_id", baseData.AppVersion);

            // Only the success check is applied; the server's reply is not written back, so local
            // data stays exactly as it was sent.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(SetUserData), form)
                .CheckApiResultSuccessObservable()
                .AsUnitObservable();
        }

        /// <summary>
        /// ユーザーデータの取得
        /// </summary>
        public IObservable<Unit> GetSaveDataAsObservable(SaveData data)
        {
            // One GET returns the whole save, and the same response string goes to all twelve
            // sections; WhenAll waits for every conversion before emitting. The sections come from
            // the SaveData passed in rather than from Database.Instance, so a caller can load into
            // a separate instance.
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(GetUserData, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>
                    Observable.WhenAll(
                        data.BaseData.JsonConvertAsObservable(s),
                        data.UserCharaData.JsonConvertAsObservable(s),
                        data.UserCharaProfData.JsonConvertAsObservable(s),
                        data.UserAvatarData.JsonConvertAsObservable(s),
                        data.UserPresentBoxData.JsonConvertAsObservable(s),
                        data.UserItemData.JsonConvertAsObservable(s),
                        data.UserSummonData.JsonConvertAsObservable(s),
                        data.UserAreaData.JsonConvertAsObservable(s),
                        data.UserRewardData.JsonConvertAsObservable(s),
                        data.UserGameData.JsonConvertAsObservable(s),
                        data.UserEnqueteData.JsonConvertAsObservable(s),
                        data.UserSpiritItemData.JsonConvertAsObservable(s)));
        }

        /// <summary>
        /// Serializable so JsonHelper can turn a list of these into the JSON array sent in the
        /// itemIds field.
        /// </summary>
        [System.Serializable]
        public class SettingAvatarID
        {
            public int ItemID;
        }

        //アバター着せ替え更新
        public IObservable<Unit> SettingAvatarAsObservable(int characterID, List<SettingAvatarID> settingAvatarID)
        {
            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            // This endpoint uses the camelCase keys characterId and itemIds, unlike the snake_case
            // keys in the other requests.
            form.AddField("characterId", characterID);

            // The whole list is sent as one JSON array string; an empty list produces [].
            var jsonString = JsonHelper.ToJson(settingAvatarID.ToArray());
            form.AddField("itemIds", jsonString);

            Debug.Log(jsonString);

            // The reply is converted only into the character data section of Database.Instance.
            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(SettingAvatarData), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s => Database.Instance.SaveData.UserCharaData.JsonConvertAsObservable(s));
        }

        //スロットチェック
        public IObservable<Unit> CheckSlotAsObservable()
        {
            // The slot check result is written into the game data section, the same section Reward
            // refreshes after a SlotPlayBack claim.
            var param = ApiParam.SetUid(_authenticationToken);

            return Method.GetMethodConnectionAsObservable(Method.GetApiURL(CheckSlotPath, param))
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>
                    Database.Instance.SaveData.UserGameData.JsonConvertAsObservable(s))
                .AsUnitObservable();
        }
    }
}
