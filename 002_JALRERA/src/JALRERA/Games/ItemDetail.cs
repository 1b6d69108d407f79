/*
 * Confirmation panel for spending one item. Callers set one of three reactive inputs: ItemsRow
 * directly, CharactersRow for a character change paid with BoysMediator, or SummonDispatch for
 * speeding up a dispatch with TimeSmooth. The last two fill their own part of the panel and then
 * force ItemsRow to that item's master row, which redraws the icons, the counts and the shortage
 * warning. The Yes button reads the warning's state. With too few items it opens ItemShopDetail
 * for the item. Otherwise it spends the item through the API, then completes OnUseItemObservable
 * and dismisses the panel.
 */
using System;
using System.Linq;
using JALRERA;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static _SQ.Scripts.Api.Item;


namespace JALRERA.Games
{
    public class ItemDetail : TweenBaseObject<ItemDetail>
    {
        #region Base
        [Header("Base Contents")]
        [SerializeField]
        private TextMeshProUGUI                            _txtTitle;
        [SerializeField]
        private TextMeshProUGUI                            _txtName;
        [SerializeField]
        private TextMeshProUGUI                            _txtDescription;
        [SerializeField]
        private Image                                      _imgNeedIcon;
        [SerializeField]
        private TextMeshProUGUI                            _txtNeedTitle;
        [SerializeField]
        private TextMeshProUGUI                            _txtNeedValue;
        [SerializeField]
        private Image                                      _imgHoldIcon;
        [SerializeField]
        private TextMeshProUGUI                            _txtHoldTitle;
        [SerializeField]
        private TextMeshProUGUI                            _txtHoldValue;
        [SerializeField]
        private TextMeshProUGUI                            _txtHoldWarning;
        [SerializeField]
        private Button                                     _btnYes;
        [SerializeField]
        private TextMeshProUGUI                            _txtButtonYes;
        #endregion

        #region TimeSmooth
        [Header("TimeSmooth Contents")]
        [SerializeField]
        private Animator _timeSmooth;
        #endregion

        #region BoysMediator
        [Header("BoysMediator Contents")]
        [SerializeField]
        private GameObject                                  _frameCharaChange;
        [SerializeField]
        private TextMeshProUGUI                            _txtCharaChange;
        [SerializeField]
        private TextMeshProUGUI                            _txtPrevChara;
        [SerializeField]
        private TextMeshProUGUI                            _txtNextChara;
        #endregion

        /// <summary>
        /// Never emits a value here and only completes after a use goes through, so listeners must
        /// react to completion. Once completed, a Subject stays completed.
        /// </summary>
        public Subject<Unit>                               OnUseItemObservable = new Subject<Unit>();
        public ReactiveProperty<ItemsRow>           ItemsRow = new ReactiveProperty<ItemsRow>();
        /// <summary>
        /// Read again in the ItemsRow handler and in the click handler for TimeSmooth, so it must
        /// hold the dispatch whenever ItemsRow is the TimeSmooth row.
        /// </summary>
        public ReactiveProperty<SummonDispatchData> SummonDispatch = new ReactiveProperty<SummonDispatchData>();
        public ReactiveProperty<CharactersRow> CharactersRow = new ReactiveProperty<CharactersRow>();

        protected override void Start()
        {
            base.Start();
            _txtTitle.SetTextKey("UseItem");
            _txtNeedTitle.SetTextKey("ConsumptionTitleText");
            _txtHoldTitle.SetTextKey("HoldTitleText");
            // _btnClose comes from the base class, and its label is set to the localized No that
            // pairs with the Yes button.
            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = "No".ReturnTextKey();
            AnalyticsManager.ContentScreen("アイテム使用確認", "ItemDetail");

            // Registered before the CharactersRow and SummonDispatch handlers, so their forced
            // ItemsRow updates reach it. A ReactiveProperty stores the new value before it
            // notifies, so when SummonDispatch triggers this handler, SummonDispatch.Value is
            // already the new dispatch.
            this.ItemsRow.Where(a => a != null).Subscribe(itemsRow =>
            {
                var getItemType = itemsRow.Status.GetItemId;
                // TimeSmooth costs what the dispatch asks for, and every other item costs one.
                // Example: a dispatch needing 3 with 1 held gives need 3 and hold 1.
                var needCount = getItemType == ItemID.TimeSmooth
                    ? this.SummonDispatch.Value.NeedItemCount()
                    : 1;
                var holdCount = Items.GetItemCount(itemsRow.ID);
                if (itemsRow.Status.GetItemId == ItemID.SmallDevilChance)
                {
                    // Small devil chance shows the current character's small devil picture, taken
                    // from the characters set, in both icon slots instead of the item image.
                    _imgNeedIcon.LoadingSprite("characters", Characters.CurrentRow().SmallDevilName());
                    _imgHoldIcon.LoadingSprite("characters", Characters.CurrentRow().SmallDevilName());
                }
                else
                {
                    _imgNeedIcon.LoadingSprite("items", itemsRow.ID);
                    _imgHoldIcon.LoadingSprite("items", itemsRow.ID);
                }

                _txtName.text = string.Format("{0}", itemsRow.Name);
                _txtDescription.SetTextKeyFormat("UsedItemQuestion", itemsRow.UseDescription);
                _txtNeedValue.text = string.Format("{0}", needCount.Numbers());
                _txtHoldValue.text = string.Format("{0}", holdCount.Numbers());

                // The warning's visibility is the shortage flag for the whole panel. Here it picks
                // Confirm or Yes, and the click handler reads it again instead of comparing the
                // counts. With need 3 and hold 1 the warning shows and the button reads Confirm.
                _txtHoldWarning.gameObject.SetActive(holdCount < needCount);
                if (_txtHoldWarning.isActiveAndEnabled)
                {
                    _txtButtonYes.SetTextKey("Confirm");
                    _txtHoldWarning.SetTextKey("MissingItem");
                }
                else
                {
                    _txtButtonYes.SetTextKey("Yes");
                    _txtHoldWarning.text = string.Empty;
                }
            });

            //CharactersRowがあった時はボーイズミデエーター
            this.CharactersRow.Where(a => a != null).Subscribe(charactersRow =>
            {
                _frameCharaChange.SetActive(true);
                _txtCharaChange.SetTextKey("ChangeCharaTitle");
                _txtPrevChara.SetTextKeyFormat("UnderContract", Characters.CurrentRow().Name);
                _txtNextChara.SetTextKeyFormat("ChangeCharacter", charactersRow.Name);
                // SetValueAndForceNotify pushes the BoysMediator row even when it is already the
                // current value, so the panel is redrawn for every new character.
                this.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.BoysMediator));
            });
            //SummonDispatchがあった時はタイムスムーズ
            this.SummonDispatch.Where(a => a != null).Subscribe(dispatch =>
            {
                // Forces a redraw for each new dispatch as well, since the needed count comes from
                // the dispatch and not from the item row.
                this.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.TimeSmooth));


            });

            _btnYes.OnClickAsObservable().Subscribe(_ =>
            {
                AnalyticsManager.SelectContent("ボタン", this.ItemsRow.Value.Name);
                SoundManager.PlaySE("OK");
                // Recomputes the cost with the same rule as the display.
                var getItemType = this.ItemsRow.Value.Status.GetItemId;
                var need = getItemType == ItemID.TimeSmooth
                    ? this.SummonDispatch.Value.NeedItemCount()
                    : 1;

                // アイテム所持数が足りない場合はアイテム詳細を表示
                if (_txtHoldWarning.isActiveAndEnabled)
                {
                    // Short on items: instead of spending, this opens the shop detail for the item
                    // while this panel stays open. When that observable completes, the screen view
                    // is logged.
                    TweenBaseObject<ItemShopDetail>.ShowContentsAsObservable().DoOnCompleted(() =>
                    {
                        AnalyticsManager.ContentScreen("アイテム詳細", "ItemDetail");
                    }).Subscribe(detail => { detail.ItemsRow = this.ItemsRow.Value; });
                }
                else
                {
                    var useItemData = new UseItemData
                    {
                        ItemId = this.ItemsRow.Value.ID,
                        Value = need
                    };
                    // CharacterId is set only in the character-change flow. Other items send just
                    // the item id and the count.
                    if (this.CharactersRow.Value != null)
                    {
                        useItemData.CharacterId = this.CharactersRow.Value.ID;
                    }
                    //キャバクラチケットは必要になったタイミングで処理する
                    if (getItemType == ItemID.CabaretClubTicket)
                    {
                        // No API call is made in this branch, and the built useItemData is not
                        // sent.
                        OnUseItemObservable.OnCompleted();
                        Dismiss();
                    }
                    else
                    {

                        if (getItemType == ItemID.BoysMediator)
                        {
                            // BoysMediator asks for a second confirmation. The use request is sent
                            // only when that dialog's observable completes, and the panel closes
                            // after the server answers.
                            Dialog.OpenAsObservable(Dialog.Style.ItemUse_BoysMediator).DoOnCompleted(() =>
                            {
                                ApiManager.AuthAsObservable.SelectMany(api => api.Item.UseItemDataAsObservable(useItemData)).Subscribe(unit =>
                                {
                                    OnUseItemObservable.OnCompleted();
                                    Dismiss();
                                });
                            }).Subscribe();
                        }
                        else
                        {
                            // TimeSmooth goes through the area API with the dispatch's SummonId
                            // instead of the item API, so its useItemData is not used.
                            ApiManager.AuthAsObservable.SelectMany(api =>
                                getItemType == ItemID.TimeSmooth
                                    ? api.Area.UseDispatchItemAsObservable(this.SummonDispatch.Value.SummonId)
                                    : api.Item.UseItemDataAsObservable(useItemData)).Subscribe(unit =>
                            {
                                if (getItemType == ItemID.TimeSmooth)
                                {
                                    // Shows the TimeSmooth animation and waits three seconds
                                    // before it completes the subject and closes.
                                    _timeSmooth.gameObject.SetActive(true);
                                    Observable.Timer(TimeSpan.FromSeconds(3)).DoOnCompleted(() =>
                                    {
                                        OnUseItemObservable.OnCompleted();
                                        Dismiss();
                                    }).Subscribe();
                                }
                                else
                                {
                                    OnUseItemObservable.OnCompleted();
                                    Dismiss();
                                }
                            });
                        }
                    }
                }
            });
        }
    }
}
