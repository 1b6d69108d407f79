/*
 * Shows the daily bonus. On Start it calls RecoveryTicket on the save data and plays a scale-in
 * animation on the "get" image. It then opens an OK dialog whose callback dismisses the panel. The
 * close button is disabled, so that dialog is the way out. ShowAsObservable uses the login bonus
 * flag to decide whether the panel is shown at all.
 */
namespace JALRERA.UI
{
	using PrimeFramework.Semantic;
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	using JALRERA.Manager;
	using JALRERA.Utility;
	using TMPro;

	public class DailyBonusPanel : TweenBaseObject<DailyBonusPanel>
	{
		[SerializeField] private TextMeshProUGUI _txtTitle;
		[SerializeField] private TextMeshProUGUI _txtDetail;
		[SerializeField] private Text _txtValue;
		[SerializeField] private RawImage _imgItem;
		[SerializeField] private RawImage _imgGet;

		/// <summary>
		/// Callback stored by PlayGetAnimation and run by OnCompleteAnimation. iTween calls those
		/// handlers by method name, so the delegate has to be kept in a field.
		/// </summary>
		private Action _onComplete;

		protected override void Start()
		{
			base.Start();

			_txtTitle.SetTextKey("TicketGet");
			_txtDetail.SetTextKey("DailyBonusDetail");

			_btnClose.enabled = false;
			ContentsUpdate();
		}

		protected void ContentsUpdate()
		{
			Database<JALRERA.Manager.Database>.Instance.SaveData.RecoveryTicket();

			_imgGet.gameObject.SetActive(false);
			// 全回復しました
			PlayGetAnimation(() => {
				Dialog.Open(DialogStyle.OK
					, TMP_Extentions.ReturnTextKey("HellTicketRecovery")
					, null
					, _ => {
						Dismiss();
					}
				);
			});
		}

		protected override void ShowAnimation()
		{
			// Starts 2000 units above in local space and slides to y = 100 over one second.
			_animationContents.transform.localPosition = new Vector2(0, 2000);

			iTween.MoveTo(_animationContents.gameObject, iTween.Hash(
				"y", 100.0f,
				"islocal", true,
				"time", 1.0f,
				"easeType", iTween.EaseType.easeOutQuart));
		}

		protected override void CloseAnimation()
		{
			// Slides back up to y = 2000 over one second; iTween then sends the CloseComplete
			// message to this GameObject.
			iTween.MoveTo(_animationContents.gameObject, iTween.Hash(
				"y", 2000.0f,
				"islocal", true,
				"time", 1.0f,
				"oncomplete", "CloseComplete",
				"oncompletetarget", gameObject,
				"easeType", iTween.EaseType.easeOutQuart));
		}

		private void PlayGetAnimation(Action onComplete)
		{
			_onComplete = onComplete;

			_imgGet.gameObject.SetActive(true);
			// Hidden at zero scale during the one-second delay. OnStartAnimation sets it to three
			// times size when the tween starts, and the tween ends at scale one.
			_imgGet.transform.localScale = Vector3.zero;

			iTween.ScaleTo(_imgGet.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"islocal", true,
				"delay", 1.0f,
				"time", 1.0f,
				"onstart", "OnStartAnimation",
				"onstarttarget", gameObject,
				"oncomplete", "OnCompleteAnimation",
				"oncompletetarget", gameObject,
				"easeType", iTween.EaseType.easeOutExpo));
		}

		private void OnStartAnimation()
		{
			_imgGet.transform.localScale = Vector3.one * 3.0f;
		}

		private void OnCompleteAnimation()
		{
			// Forces the exact final scale before handing control to the stored callback.
			_imgGet.transform.localScale = Vector3.one;

			if (_onComplete != null)
				_onComplete();
		}

		public static IObservable<Unit> ShowAsObservable()
		{
			// When BonusFlg is false, the empty observable completes at once, so anything chained
			// after it continues without the panel. Otherwise it emits once the shown panel has
			// closed.
			return (Database<JALRERA.Manager.Database>.Instance.SaveData.UserLoginData.BonusFlg)
				? ShowContentsAsObservable().SelectMany(panel => panel.OnCloseObservable).AsUnitObservable()
				: Observable.Empty<Unit>();
		}
	}
}
