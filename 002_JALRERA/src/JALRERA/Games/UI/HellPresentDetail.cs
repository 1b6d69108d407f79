/*
 * A detail panel for one giftable item, either a present or an avatar, with a button that confirms
 * the gift. Which kind is shown depends on which ShowContentsAsObservable overload opened it. That
 * overload stores the property before Start, and Start subscribes only to the properties that are
 * set. On confirm, the value is pushed into the matching Selected property when the caller
 * supplied one, and the panel then dismisses itself.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games.UI
{
    public class HellPresentDetail : JALRERA.UI.TweenBaseObject<HellPresentDetail>
    {
        [Header("Contents")]
        [SerializeField] TextMeshProUGUI _txtName;
        [SerializeField] TextMeshProUGUI _txtDetail;

        [SerializeField] Image _imgBackground;
        [SerializeField] Image _imgIcon;

        [SerializeField] GameObject _frameValue;
        [SerializeField] TextMeshProUGUI _txtValue;

        [SerializeField] Button _btnEnter;
        [SerializeField] TextMeshProUGUI _txtEnter;

        public ReactiveProperty<PresentsRow> PresentsRowProperty;
        public ReactiveProperty<AvatarsRow> AvatarsRowProperty;
        /// <summary>
        /// Optional outputs; when left null, the confirm button still plays sound, logs and closes,
        /// but publishes nothing.
        /// </summary>
        public ReactiveProperty<PresentsRow> SelectedPresentProperty;
        public ReactiveProperty<AvatarsRow> SelectedAvatarProperty;

        public static IObservable<HellPresentDetail> ShowContentsAsObservable(ReactiveProperty<PresentsRow> property, Transform parent = null)
        {
            // The two overloads differ only in which input property they fill; the other one stays
            // null.
            return ShowContentsAsObservable(parent)
                .Do(detail => { detail.PresentsRowProperty = property; });
        }

        public static IObservable<HellPresentDetail> ShowContentsAsObservable(ReactiveProperty<AvatarsRow> property, Transform parent = null)
        {
            return ShowContentsAsObservable(parent)
                .Do(detail => { detail.AvatarsRowProperty = property; });
        }

        protected override void Start()
        {
            base.Start();
            _txtEnter.SetTextKey("WillGive");

            _btnEnter
                .OnClickAsObservable()
                .Where(_ => PresentsRowProperty != null || AvatarsRowProperty != null)
                .Subscribe(_ => 
                {
                    SoundManager.PlaySE("TalkSelected", 0);
                    if(PresentsRowProperty != null)
                    {
                        AnalyticsManager.SelectContent("プレゼント確定", PresentsRowProperty.Value.Name);

                        if(SelectedPresentProperty != null)
                        {
                            // Force-notify publishes even when the same present was chosen before,
                            // so a waiting list still reacts.
                            SelectedPresentProperty.SetValueAndForceNotify(PresentsRowProperty.Value);
                        }
                    }
                    else if(AvatarsRowProperty != null)
                    {
                        AnalyticsManager.SelectContent("アバタープレゼント確定", AvatarsRowProperty.Value.Name);

                        if(SelectedAvatarProperty != null)
                        {
                            SelectedAvatarProperty.SetValueAndForceNotify(AvatarsRowProperty.Value);
                        }
                    }
                    Dismiss();
                });

            if(PresentsRowProperty != null)
            {
                PresentsRowProperty
                    .Subscribe(row => 
                    {
                        _txtName.text = row.Name;
                        _txtDetail.text = row.DetailDescription;

                        _imgIcon.LoadingSprite("presents", row.ID);
                        // Presents use the blue background and avatars the pink one; both load
                        // their icon from the presents set.
                        _imgBackground.LoadingSprite("utilities", "BgBlue");

                        // The count shown is the saved item count for this row's ID.
                        _txtValue.text = Items.FindSaveData(row.ID).Count.Numbers();
                    });
            }

            if(AvatarsRowProperty != null)
            {
                AvatarsRowProperty
                    .Subscribe(row => 
                    {
                        _txtName.text = row.Name;
                        _txtDetail.text = row.Description;

                        _imgIcon.LoadingSprite("presents", row.ID);
                        _imgBackground.LoadingSprite("utilities", "BgPink");

                        _txtValue.text = Items.FindSaveData(row.ID).Count.Numbers();
                    });
            }

        }
    }
}
