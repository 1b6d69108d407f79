/*
 * Displays one login bonus day: item icon, quantity, a pink background for non-normal panels and a
 * got stamp. ShowAsObservable exposes a subject that signals once the row is done. Rows that are
 * not the current day signal right away. The current day signals only after its stamp animation
 * and the user's OK on the bonus dialog. LoginBonusPanel waits on every row's signal before
 * enabling its close button.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class LoginBonusPanelRow : ContentChildren<LoginBonusPanelRow>
    {
        [SerializeField] private Image _imgBgPink;
		[SerializeField] private Image _imgItem;
        [SerializeField] private TextMeshProUGUI _txtValue;
        [SerializeField] private Image _imgGet;

        public ReactiveProperty<LoginBonusRow> LoginBonusRow = new ReactiveProperty<LoginBonusRow>();

        /// <summary>
        /// Emits once and completes per row; a subscriber arriving after completion receives only
        /// the completion.
        /// </summary>
        private readonly Subject<Unit> _animateAsSubject = new Subject<Unit>();

        void Start()
        {
            LoginBonusRow
                .Where(loginBonusRow => loginBonusRow != null)
                .Subscribe(loginBonusRow =>
                {
					// The pink background is optional on the prefab and is skipped when
					// unassigned.
					if (_imgBgPink != null)
					{
						_imgBgPink.gameObject.SetActive(!loginBonusRow.IsNormalPanel());
                    }

                    var itemsRow = Items.FindMaster(loginBonusRow.ItemID);

                    // Text is "×" followed by the value as formatted by Extensions.Numbers.
                    _txtValue.text = string.Format("×{0}", Extensions.Numbers(loginBonusRow.Value));

					//アイテムのsprite

					_imgItem.LoadingSprite("items", itemsRow.ID);

                    _imgGet.gameObject.SetActive(loginBonusRow.IsGet());

                    // For the current day the stamp starts at scale zero, waits one second, then
                    // scales to full size over one second; iTween invokes OnStartAnimation and
                    // OnCompleteAnimation by name on this object, so renaming them breaks the
                    // callbacks.
                    if (loginBonusRow.IsCurrent())
                    {
                        _imgGet.gameObject.SetActive(true);
                        _imgGet.transform.localScale = Vector3.zero;

                        iTween.ScaleTo(_imgGet.gameObject, iTween.Hash(
                            "scale", Vector3.one,
                            "islocal", true,
                            "delay", 1,
                            "time", 1,
                            "onstart", "OnStartAnimation",
                            "onstarttarget", this.gameObject,
                            "oncomplete", "OnCompleteAnimation",
                            "oncompletetarget", this.gameObject,
                            "easeType", iTween.EaseType.easeOutElastic
                        ));
                    }
                    else
                    {
                        // Non-current rows finish immediately so the panel is not kept waiting on
                        // them.
                        _animateAsSubject.OnNext(Unit.Default);
                        _animateAsSubject.OnCompleted();
                    }
                })
                .AddTo(this);
        }

        public IObservable<Unit> ShowAsObservable()
        {
            return _animateAsSubject;
        }

        void OnStartAnimation()
        {
            // Runs when the delayed tween begins, replacing the zero scale set in Start with three
            // times normal size.
            _imgGet.transform.localScale = Vector3.one * 3;
        }

        void OnCompleteAnimation()
        {
            // Forces the exact final scale once the elastic tween ends.
            _imgGet.transform.localScale = Vector3.one;

            var itemsRow = Items.FindMaster(LoginBonusRow.Value.ItemID);

            // The row signals completion only after the player presses OK on this dialog.
            Dialog.OpenAsObservable(DialogStyle.OK, string.Empty)
	            .Subscribe(dialog =>
	            {
					dialog.TitleText = "LoginBonus".ReturnTextKey();
		            dialog.DetailText = "GetBonus".ReturnTextKeyFormatSecond(itemsRow.Name, LoginBonusRow.Value.Value.ToString());
		            dialog.YesButtonOnClickAsObservable()
			            .Subscribe(_ =>
			            {
				            _animateAsSubject.OnNext(Unit.Default);
				            _animateAsSubject.OnCompleted();
			            });
	            });
        }
    }
}
