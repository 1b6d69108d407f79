/*
 * Sends item, present, premium-story and mini-game reward requests to the save API as form POSTs
 * that carry the uid from the injected authentication token. Every call goes through the
 * dialog-wrapped POST helper and passes the response through the API success check. It then copies
 * the JSON into the matching sections of the shared Database save data and finishes with a single
 * Unit once all those updates complete. Buying and using an item share one endpoint and differ
 * only in use_flg, and the two present calls also share an endpoint. The mini-game path first
 * collects reward figures from PlayerPrefs and then builds the bulk-grant request.
 */
using System;
using System.Collections.Generic;
using _SQ.Scripts.Api.Utility;
using PrimeFramework.Utilities.Extends;
using JALRERA.Games;
using JALRERA.Manager;
using UniRx;
using UnityEngine;

namespace _SQ.Scripts.Api
{
    public class Item
    {
        /// <summary>
        /// Sent as use_flg so the shared saveUserItemData endpoint can tell a purchase (1) from a
        /// use (2).
        /// </summary>
        private const int BuyItemFlag = 1;
        private const int UseItemFlag = 2;
        private const string BuyItemDataPath = "saveApis/saveUserItemData";
        private const string UseItemDataPath = "saveApis/saveUserItemData";
        private const string GetPresentAllPath = "saveApis/receiptPresents";
        private const string GetPresentAtPath = "saveApis/receiptPresents";
        private const string BuyPremiumStoryPath = "saveApis/buyPremiumStory";
        private const string CollectiveReceiptItemPath = "saveApis/bulkGrantItems";

        /// <summary>
        /// Sent as buy_type through ToInt, so the numbers here are the values the server receives.
        /// </summary>
        public enum BuyType
        {
            Dia = 1,
            Money = 2,
            Free = 3
        }

        public struct BuyItemData
        {
            public int ItemId;
            public BuyType BuyType;
            public int Value;

            /// <summary>
            /// Ready-made data for granting one SmallDevilChance item at no cost.
            /// </summary>
            public static BuyItemData RewardSmallDevilChance()
            {
                return new BuyItemData {ItemId = (int) ItemID.SmallDevilChance, BuyType = BuyType.Free, Value = 1};
            }
        }

        public struct UseItemData
        {
            public int ItemId;
            public int Value;
            public int CharacterId;

            /// <summary>
            /// A CharacterId of 0 marks the item as not tied to a character. The use request then
            /// omits character_id and leaves UserCharaData untouched.
            /// </summary>
            public bool IsEmpty()
            {
                return CharacterId == 0;
            }
        }

        private IAuthenticationToken _authenticationToken;

        public Item(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        public IObservable<Unit> BuyItemDataAsObservable(BuyItemData itemData)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("item_id", itemData.ItemId);
            form.AddField("use_flg", BuyItemFlag);
            form.AddField("buy_type", itemData.BuyType.ToInt());
            form.AddField("value", itemData.Value);

            // WhenAll waits for all three save-data sections to absorb the response before the
            // caller gets its single Unit.
            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(BuyItemDataPath), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s)
                        )
                        .AsUnitObservable()
                );
        }

        /// <summary>
        /// Sends exactly the same request as BuyItemDataAsObservable but refreshes only
        /// UserItemData from the response, leaving base and present-box data as they were locally.
        /// </summary>
        public IObservable<Unit> GetItemDataAsObservable(BuyItemData itemData)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("item_id", itemData.ItemId);
            form.AddField("use_flg", BuyItemFlag);
            form.AddField("buy_type", itemData.BuyType.ToInt());
            form.AddField("value", itemData.Value);

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(BuyItemDataPath), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s => Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s));
        }

        public IObservable<Unit> UseItemDataAsObservable(UseItemData itemData)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("item_id", itemData.ItemId);
            form.AddField("use_flg", UseItemFlag);
            form.AddField("value", itemData.Value);
            // character_id is added only for a nonzero CharacterId. For example, CharacterId 5
            // sends it and also refreshes UserCharaData below.
            if (!itemData.IsEmpty()) form.AddField("character_id", itemData.CharacterId);

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(UseItemDataPath), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserPresentBoxData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s),
                        itemData.IsEmpty()
                            ? Observable.Empty<Unit>()
                            : Database.Instance.SaveData.UserCharaData.JsonConvertAsObservable(s)
                        ).AsUnitObservable()
                );
        }

        /// <summary>
        /// Receiving presents only checks the API result; no local save data is updated from the
        /// response here.
        /// </summary>
        public IObservable<Unit> GetPresentAllAsObservable()
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(GetPresentAllPath), form)
                .CheckApiResultSuccessObservable().AsUnitObservable();
        }

        public IObservable<Unit> GetPresentAtAsObservable(int presentId)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            // Same endpoint as receiving all presents; the present_id field picks out the single
            // present.
            form.AddField("present_id", presentId);

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(GetPresentAtPath), form)
                .CheckApiResultSuccessObservable().AsUnitObservable();
        }

        public IObservable<Unit> BuyPremiumStoryAsObservable(int premiumId)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("premium_id", premiumId);

            // A successful purchase refreshes BaseData and UserCharaData from the response.
            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(BuyPremiumStoryPath), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserCharaData.JsonConvertAsObservable(s)
                        )).AsUnitObservable();
        }

        /// <summary>
        /// ひとまとめて報酬受け取りAPI
        /// </summary>
        public IObservable<Unit> InternalGameDataCollectiveReceiptAsObservable()
        {
            // Reads the finished mini-game's results from PlayerPrefs, where keys that were never
            // set read as 0. A DataType equal to Slot also sends grade and play count, and any
            // other value is sent as a TapGame result. Medals are added as a GachaMedal entry only
            // when at least 1 was earned: Medal 3 gives one entry with GetCount 3, while Medal 0
            // leaves the list empty.
            var getItems = new List<MiniGameItemData>();
            
            var dia = PlayerPrefs.GetInt("SoulStone");
            var money = PlayerPrefs.GetInt("Spirit");
            var type = PlayerPrefs.GetInt("DataType");

            switch (type)
            {
                case (int) MiniGameType.Slot:
                    var grade = PlayerPrefs.GetInt("Grade");
                    var gameCount = PlayerPrefs.GetInt("SlotCount");
                    if (PlayerPrefs.GetInt("Medal") >= 1)
                        getItems.Add(new MiniGameItemData {ItemId = (int) ItemID.GachaMedal, GetCount = PlayerPrefs.GetInt("Medal")});
                    return CollectiveReceiptItemDataAsObservable(MiniGameType.Slot, dia, money, getItems, grade, gameCount);

                default:
                    if (PlayerPrefs.GetInt("Medal") >= 1)
                        getItems.Add(new MiniGameItemData {ItemId = (int) ItemID.GachaMedal, GetCount = PlayerPrefs.GetInt("Medal")});
                    return CollectiveReceiptItemDataAsObservable(MiniGameType.TapGame, dia, money, getItems);
            }
        }

        /// <summary>
        /// ひとまとめて報酬受け取りAPI
        /// </summary>
        /// <param name="miniGameType">ミニゲームType</param>
        /// <param name="dia">報酬女神石</param>
        /// <param name="money">報酬精霊値</param>
        /// <param name="getItemData">報酬アイテム</param>
        /// <param name="slotType">スロット時のみ サイコロの種類</param>
        /// <param name="slotCount">スロット時のみ ゲーム回数</param>
        public IObservable<Unit> CollectiveReceiptItemDataAsObservable(MiniGameType miniGameType, int dia, int money,
            List<MiniGameItemData> getItemData, int slotType = 0, int slotCount = 0)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("game_type", miniGameType.ToInt());
            form.AddField("free_dia", dia);
            form.AddField("money", money);
            // An empty reward list leaves out the GetItems field entirely; otherwise the list is
            // sent as JSON built by JsonHelper.ToJson.
            if (getItemData.Count != 0)
            {
                var itemsJson = JsonHelper.ToJson(getItemData.ToArray());
                form.AddField("GetItems", itemsJson);
            }

            // slot_type and slot_count are sent only for Slot, so their 0 defaults never reach the
            // server for other game types.
            if (miniGameType == MiniGameType.Slot)
            {
                form.AddField("slot_type", slotType);
                form.AddField("slot_count", slotCount);
            }

            // The response refreshes base, game and item data together before the Unit is emitted.
            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(CollectiveReceiptItemPath), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                            Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                            Database.Instance.SaveData.UserGameData.JsonConvertAsObservable(s),
                            Database.Instance.SaveData.UserItemData.JsonConvertAsObservable(s)
                        )
                        .AsUnitObservable()
                );
        }
    }
}
