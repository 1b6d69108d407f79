/*
 * Reward slot UI driven by two handlers that its owner supplies: CanRewardHandler says whether a
 * reward can be taken, and RemainingTimeHander gives the countdown. Start makes the CM button play
 * a sound and invoke ShowRewardContents, and runs ContentsUpdate from a throttled Update stream.
 * ContentsUpdate sets the empty frame, the badge, the button and the timer from those results.
 * NotActive clears them all, but the next throttled ContentsUpdate sets them again from the
 * handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using TMPro;

namespace JALRERA.UI
{
    public class RewardContents : ContentChildren<RewardContents>
    {
        // 受け取り可能時空枠
        [SerializeField]
        GameObject _emptyFrame = null;
        // 受け取り可能時のバッジ表示
        [SerializeField]
        Badge _badgeNotice = null;
        // 次に受け取れるまでの時間
        [SerializeField]
        TextMeshProUGUI _txtTimer = null;
        // CMボタン
        [SerializeField]
        Button _btnCM = null;
    
        // 残り時間を返すハンドラ
        public Func<TimeSpan> RemainingTimeHander = null;
        // 報酬を受け取れるか返すハンドラ
        public Func<bool> CanRewardHandler = null;
        // リワードコンテンツの表示を要求するアクション
        public Action ShowRewardContents;
    
        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            if(_emptyFrame != null)
                _emptyFrame.SetActive(false);
    
            if(_btnCM != null)
            {
                // CMボタン押した時のイベント
                _btnCM
                .OnClickAsObservable()
                .Subscribe(_ => 
                {
                    JALRERA.Manager.SoundManager.PlaySE("OK");
                    // ShowRewardContents is called without a null check, so it must be assigned
                    // before the button can be clicked.
                    ShowRewardContents();
                });
            }
            //１秒間隔でUpdate処理
            this.UpdateAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    // ThrottleFirst passes the first Update and then ignores the rest for one
                    // second, so this runs at most once per second.
                    ContentsUpdate();
                });
        }
    
        /// <summary>
        /// リワードコンテンツを利用できない状態に
        /// </summary>
        public void NotActive()
        {
            // 「！」無効
            if(_emptyFrame != null)
                _emptyFrame.SetActive(false);
            // 「！」無効
            if(_badgeNotice != null)
                _badgeNotice.Value = string.Empty;
            // 次に受け取れるまでの時間
            if(_txtTimer != null)
                _txtTimer.text = string.Empty;
            // ボタンを非活性
            if(_btnCM != null)
                _btnCM.interactable = false;
        }
    
        /// <summary>
        /// 各項目を更新する
        /// </summary>
        public void ContentsUpdate()
        {
            // A missing handler counts as no reward being available.
            bool canReward = false;
            if(CanRewardHandler != null)
                canReward = CanRewardHandler();
    
            // 「！」有効/無効
            if(_emptyFrame != null)
                _emptyFrame.SetActive(!canReward);
            // 「！」を表示
            if(_badgeNotice != null)
                _badgeNotice.Value = canReward ? "！" : string.Empty;
            // ボタンの有効化
            if(_btnCM != null)
                _btnCM.interactable = canReward;
            // 次に受け取れるまでの時間
            if(_txtTimer != null)
            {
                if(RemainingTimeHander != null)
                {
                    // 受け取れないときだけ時間表示
                    var remaining = RemainingTimeHander();
                    // Hours is the hours part of the span, so a span of 1 day, 2 h, 3 min and 4 s
                    // shows as "02:03:04".
                    _txtTimer.text = canReward ? string.Empty : string.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                }
                else
                {
                    _txtTimer.text = string.Empty;
                }
            }
        }
    }
}
