/*
 * Saves scenario progress for one character. UpdateScenario collects the values,
 * UpdateScenarioAsObservable posts them as form fields, and the server's reply is written back
 * into the base, character, avatar and item sections of the local save data.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using Database = JALRERA.Manager.Database;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class Scenario
    {
        private const string UpdateScenarioPath = "saveApis/updateScenario";

        private IAuthenticationToken _authenticationToken;

        public Scenario(IAuthenticationToken authenticationToken) { _authenticationToken = authenticationToken; }

        /// <summary>
        /// The constructor sets only CharacterId and Scenario; Love, Point and Money stay 0 unless
        /// the caller assigns them, and both lists start empty rather than null.
        /// </summary>
        [System.Serializable]
        public class UpdateScenario
        {
            public int CharacterId;

            public int Scenario;

            public int Love;

            public int Point;

            public long Money;

            public List<UseItem> UseItems = new List<UseItem>();

            public List<Profile> Profiles = new List<Profile>();

            public UpdateScenario(int characterId, int scenario)
            {
                CharacterId = characterId;
                Scenario = scenario;
            }
        }

        /// <summary>
        /// Serializable so JsonHelper can turn a list of these into the JSON array sent in the
        /// UseItem field.
        /// </summary>
        [System.Serializable]
        public struct UseItem
        {
            public int ItemKey;

            public int UseCount;
        }

        [System.Serializable]
        public struct Profile
        {
            public int QuestionId;
        }

        /// <summary>
        /// シナリオセーブデータ更新
        /// </summary>
        public IObservable<Unit> UpdateScenarioAsObservable(UpdateScenario data)
        {
            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            form.AddField("character_id", data.CharacterId);
            form.AddField("scenario", data.Scenario);
            form.AddField("love", data.Love);
            form.AddField("point", data.Point);
            // Money is a long, so it is sent in string form, because WWWForm.AddField has only
            // string and int value overloads.
            form.AddField("money", data.Money.ToString());
            // When no items were used, the UseItem field is left out entirely instead of being
            // sent as an empty array.
            if (data.UseItems.Count != 0)
            {
                var jsonString = JsonHelper.ToJson(data.UseItems.ToArray());
                Debug.Log(jsonString);
                form.AddField("UseItem", jsonString);
            }

            return Method.PostMethodConnectionAsObservable(Method.GetApiURL(UpdateScenarioPath), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>
                    Observable.WhenAll(
                            Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                            Database.Instance.SaveData.UserCharaData.JsonConvertAsObservable(s),
                            Database.Instance.SaveData.UserAvatarData.JsonConvertAsObservable(s),
                            Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s))
                        .AsUnitObservable());
        }
    }
}
