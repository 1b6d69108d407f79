/*
 * One row of the item shop list. CreateAsObservable builds a row and pushes its ItemsRow. Start
 * then binds the purchase button, which opens ItemShopDetail for the item, and redraws the name,
 * icon, price and extras for each item kind whenever ItemsRow emits. Money and MovieReward rows
 * are re-emitted after the detail completes, so their live data is read again.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALRERA.Games
{
    /// <summary>
    /// アイテムリストのアイテム行
    /// </summary>
    /// <seealso cref="JALRERA.UI.ContentChildren{JALRERA.Games.ItemListRow}" />
    public class ItemListRow : ContentChildren<ItemListRow>
    {
        [SerializeField]
        private Image           _imgBackground;
        [SerializeField]
        private Image _imgItem;
        [SerializeField]
        private TextMeshProUGUI _txtName;
        [SerializeField]
        private TextMeshProUGUI _txtPrice;
        [SerializeField]
        private TextMeshProUGUI _txtDescription;
        [SerializeField]
        private Image           _imgCredit;
        [SerializeField]
        private TextMeshProUGUI _txtPurchase;
        [SerializeField]
        private Button          _btnPurchase;
        [SerializeField]
        private GameObject      _frameSoldOut;

        [SerializeField]
        private RewardContents _rewardContents;

        [SerializeField]
        private TextMeshProUGUI _txtTimeDisp;

        /// <summary>
        /// Private and filled only through CreateAsObservable. A ReactiveProperty hands its current
        /// value to a new subscriber, so a value set before Start is still drawn when Start
        /// subscribes.
        /// </summary>
        ReactiveProperty<ItemsRow> ItemsRow = new ReactiveProperty<ItemsRow>();

        public static IObservable<ItemListRow> CreateAsObservable(ItemsRow itemsRow)
        {
            // Do runs on the created row before the row reaches the subscriber, so ItemList adds
            // rows that already hold their item.
            return ContentChildren<ItemListRow>.CreateAsObservable().Do(row =>
            {
                row.ItemsRow.SetValueAndForceNotify(itemsRow);
            });
        }

        void Start()
        {
            targetObject = _btnPurchase.gameObject;
            _txtPurchase.SetTextKey("Buy");
            _txtTimeDisp.SetTextKey("UntilArrival");
            
            // Clicks made before an item is set are ignored.
            _btnPurchase.OnClickAsObservable()
                        .Where(_ => this.ItemsRow.Value != null)
                        .Subscribe(_ =>
                        {
                            AnalyticsManager.SelectContent("ボタン", this.ItemsRow.Value.Name);
                            SoundManager.PlaySE("OK");
                            TweenBaseObject<ItemShopDetail>.ShowContentsAsObservable().DoOnCompleted(
                                    () =>
                                    {
                                        AnalyticsManager.ContentScreen("アイテム一覧", "ItemDetail");
                                        // These two kinds read MoneyItems or Rewards data each
                                        // time they draw, so re-emitting the current row after the
                                        // detail's observable completes refreshes what they show.
                                        if (this.ItemsRow.Value.Status.GetItemId == ItemID.Money ||
                                            this.ItemsRow.Value.Status.GetItemId == ItemID.MovieReward)
                                        {
                                            // ここはReactiveで通知する必要があるのでForceNotify
                                            this.ItemsRow.CurrentForceNotify();
                                        }
                                    })
                                   .Subscribe(detail => { detail.ItemsRow = this.ItemsRow.Value; });
                        });

            // Selecting the row through the base class's selection stream acts the same as tapping
            // the purchase button.
            selectedObserver.Subscribe(_ => { _btnPurchase.onClick.Invoke(); });
            this.ItemsRow.Subscribe(itemsRow =>
            {
                _txtDescription.text = itemsRow.Description;
                switch (itemsRow.Status.GetItemId)
                {
                    case ItemID.SmallDevilChance:
                        _imgItem.LoadingSprite("characters", Characters.CurrentRow().SmallDevilName());
                        // The name shows as 'Name ×Value', so a value of 5 gives '... ×5', next to
                        // the Dia price.
                        _txtName.text = string.Format("{0} ×{1}", itemsRow.Name, itemsRow.Value);
                        _txtPrice.text = string.Format("{0}", itemsRow.Dia);
                        break;
                    case ItemID.Money:
                        // Money rows take their name and price from the MoneyItems entry for the
                        // current level. With no entry, the row shows '-' and the sold-out frame.
                        var moneyItems = MoneyItems.FindWithCurrentLevel();
                        if (moneyItems != null)
                        {
                            _imgItem.LoadingSprite("items", itemsRow.ID);
                            _txtName.SetTextKeyFormatSecond("SpiritoLvDisp", moneyItems.Level.ToString(), moneyItems.Money.Numbers().ToString());
                            _txtPrice.text = string.Format("{0}", moneyItems.Value);
                        }
                        else
                        {
                            _imgItem.LoadingSprite("items", itemsRow.ID);
                            _txtName.text = string.Format("{0}", itemsRow.Name);
                            _txtPrice.text = "-";
                            _frameSoldOut.gameObject.SetActive(true);
                        }
                        break;
                    case ItemID.MovieReward:
                        _imgItem.LoadingSprite("items", itemsRow.ID);
                        _txtName.text = string.Format("{0}", itemsRow.Name);
                        // Movie rewards are watched, not bought: the price block's parent and the
                        // credit icon are hidden, and the button reads Watch.
                        _txtPrice.transform.parent.gameObject.SetActive(false);
                        _imgCredit.gameObject.SetActive(false);
                        _txtPurchase.SetTextKey("Watch");
                        _frameSoldOut.gameObject.SetActive(false);

                        // The countdown contents appear only when reward save data exists. If the
                        // special reward cannot be taken now, the description becomes the sold-out
                        // text.
                        if ( !Rewards.FindSaveData(RewardID.Item).IsEmpty()  )
                        {
                            if ( !Rewards.FindSaveData(RewardID.Item).CanSpecialReward() )
                            {
                                _txtDescription.SetTextKey("SoldOut");
                            }

                            _rewardContents.gameObject.SetActive(true);
                            // Both handlers look up the save data on every call, so the contents
                            // see the state at call time and not at draw time.
                            _rewardContents.CanRewardHandler = () =>
                            {
                                return Rewards.FindSaveData(RewardID.Item).CanSpecialReward();
                            };
                            _rewardContents.RemainingTimeHander = () =>
                            {
                                var save = Rewards.FindSaveData(RewardID.Item);

                                // Example: SettingTime 30 and a RemainingTimeSpan of 10 minutes,
                                // while the reward is not available, give 20 minutes.
                                var timeSpan = save.RemainingTimeSpan();
                                // SettingTime is in minutes. The remaining time is that span
                                // minus RemainingTimeSpan, or zero when the reward is available.
                                return _rewardContents.CanRewardHandler() ? TimeSpan.Zero : TimeSpan.FromMinutes(save.SettingTime) - timeSpan;
                            };
                        }
                        break;
                    default:
                        // Other items use their own image, the 'Name ×Value' label and the Dia
                        // price.
                        _imgItem.LoadingSprite("items", itemsRow.ID);
                        _txtName.text = string.Format("{0} ×{1}", itemsRow.Name, itemsRow.Value);
                        _txtPrice.text = string.Format("{0}", itemsRow.Dia);
                        break;
                }
            });
        }
    }
}
