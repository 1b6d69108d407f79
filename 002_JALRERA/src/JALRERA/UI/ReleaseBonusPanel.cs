/*
 * Bonus panel built on TweenBaseObject: its contents slide in from above, and a "got" image then
 * plays a delayed elastic scale-in. Start runs the base setup, turns off the close button and
 * calls ContentsUpdate, which starts the image animation and makes the get button interactable
 * only once that animation completes. iTween reaches OnStartAnimation and OnCompleteAnimation by
 * name on this GameObject, with _onComplete holding the callback in between.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Manager;
using PrimeFramework.Semantic;
using UniRx;
using UniRx.Triggers;

namespace JALRERA.UI
{
    public class ReleaseBonusPanel : TweenBaseObject<ReleaseBonusPanel>
    {
        // タイトル
        [SerializeField]
        protected Text _txtTitle;
        // 説明
        [SerializeField]
        protected Text _txtDescription;
        // 値
        [SerializeField]
        protected Text _txtValue;
        // アイテムイメージ
        [SerializeField]
        protected RawImage _imgItem;
        // 獲得済みイメージ
        [SerializeField]
        protected RawImage _imgGet;
        // 獲得ボタン
        [SerializeField]
        protected Button _btnGet;

        System.Action _onComplete;
    
        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Start()
        {
            base.Start();

            _btnClose.enabled = false;
    
            ContentsUpdate();
        }
    
        /// <summary>
        /// 表示する内容の更新
        /// </summary>
        protected void ContentsUpdate()
        {
            _imgGet.gameObject.SetActive(false);
            // The button turns interactable only after the 1 s delay and the 1 s scale tween.
            PlayGetAnimation(() =>
            {
                _btnGet.interactable = true; 
            });
        }

        protected override void ShowAnimation()
        {
            // Starts the contents 2000 units above, then eases them down to a local y of 100 over
            // one second.
            _animationContents.transform.localPosition = new Vector2(0,2000);
            iTween.MoveTo(_animationContents.gameObject,iTween.Hash("y",100f,"islocal",true,"time",1f,"easeType",iTween.EaseType.easeOutCubic));
        }

        protected override void CloseAnimation()
        {
            // When the move ends, iTween calls the method named CloseComplete on this GameObject.
            iTween.MoveTo(_animationContents.gameObject,iTween.Hash("y",2000f,"islocal",true,"time",1f,"oncomplete","CloseComplete","oncompletetarget",gameObject,"easeType",iTween.EaseType.easeOutCubic));
        }

        private void PlayGetAnimation(System.Action onComplete)
        {
            // Only one callback is held; a second call replaces the first before it fires.
            _onComplete = onComplete;
            _imgGet.gameObject.SetActive(true);
            _imgGet.transform.localScale = Vector3.zero;
            // After a 1 s delay the image scales from zero to one over 1 s with elastic easing;
            // onstart fires when the delay has passed.
            iTween.ScaleTo(_imgGet.gameObject,iTween.Hash(
                "scale",Vector3.one,"islocal",true,"delay",1.0f,
                "time",1f,"onstart","OnStartAnimation","onstarttarget",gameObject,
                "oncomplete","OnCompleteAnimation","oncompletetarget",gameObject,
                "easeType",iTween.EaseType.easeOutElastic));
        }

        private void OnStartAnimation()
        {
            // Sets the image to three times its size at the moment iTween reports the start.
            _imgGet.transform.localScale = Vector3.one * 3;    
        }
        private void OnCompleteAnimation()
        {
            // Sets the scale to exactly one before running the stored callback, if there is one.
            _imgGet.transform.localScale = Vector3.one;
            if(_onComplete != null)
                _onComplete();
        }

        /// <summary>
        /// Emits a single Unit and completes during subscription, returning a disposable that does
        /// nothing.
        /// </summary>
        public static IObservable<Unit> ShowAsObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();

                return Disposable.Empty;
            });            
        }
    }
}
