/*
 * Shows the login bonus panel. ShowAsObservable opens it only when the saved login data's BonusFlg
 * is set, pushes that data in, and completes when the panel closes. Start creates one row per
 * login bonus master entry. On each LoginData value it places the rows in order, gives each its
 * master entry with the user's continuous count, and enables the close button only after every
 * row's show observable completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;

namespace JALRERA.Games
{
	public class LoginBonusPanel : BaseListContents<LoginBonusPanel>
	{
		[SerializeField] private TextMeshProUGUI _txtTitle;
		[SerializeField] private TextMeshProUGUI _txtDescription;

		public ReactiveProperty<UserLoginData> LoginData = new ReactiveProperty<UserLoginData>();

		protected override void Start()
		{
			// The close button stays disabled until all row animations have finished.
			_btnClose.enabled = false;
			CloseButtonEnable.SetValueAndForceNotify(true);

			base.Start();

			_txtTitle.SetTextKey("LoginBonus");
			_txtDescription.SetTextKey("LoginBonusDescription");

			var rowObsrvable = new List<IObservable<LoginBonusPanelRow>>();

			// The row observables are created once; each LoginData emission waits on these same
			// observables again.
			for (var i = 0; i < LoginBonus.Master().Count; i++)
			{
				rowObsrvable.Add(LoginBonusPanelRow.CreateAsObservable());
			}

			LoginData.Subscribe(loginData =>
			{
				rowObsrvable
					.WhenAll()
					.Select(rows => rows.ToList())
					.Subscribe(rows =>
					{
						var observables = new List<IObservable<Unit>>();

						rows.ForEach(row =>
						{
							row.SetParent(_rectContentsParent);

							// Position maps to ID: the row at index 0 uses master ID 1.
							int loginBonusID = rows.IndexOf(row) + 1;//1始まり

							var loginBonus = LoginBonus.Find(loginBonusID);//ログインボーナスのマスター

							loginBonus.SetContinuous(loginData.UserContinuous);

							row.LoginBonusRow.SetValueAndForceNotify(loginBonus);

							observables.Add(row.ShowAsObservable());
						});

						// Marked shown once the rows are configured, before their animations
						// finish.
						IsShown = true;

						observables
							.WhenAll()
							.DoOnCompleted(() =>
							{
								_btnClose.enabled = true;
							})
							.Subscribe();
					});
			});
		}
		
		protected override void ShowAnimation()
		{
            // Starts off-screen at y 2000 and eases down to y 100 over one second.
            _animationContents.transform.localPosition = new Vector2(0, 2000);

			iTween.MoveTo(
				_animationContents.gameObject,
				iTween.Hash(
					"y", 100,
					"islocal", true,
					"time", 1,
					"easeType", iTween.EaseType.easeOutCubic
				));
		}

		protected override void CloseAnimation()
		{
			iTween.MoveTo(
				_animationContents.gameObject,
				iTween.Hash(
					"y", 2000,
					"islocal", true,
					"time", 1,
					"oncomplete", "CloseComplete",
					"oncompletetarget", this.gameObject,
					"easeType", iTween.EaseType.easeOutCubic
				));
		}

		public static IObservable<Unit> ShowAsObservable()
		{
			// With the flag off, an empty observable completes immediately, so callers continue
			// without a panel.
			return Database.Instance.SaveData.UserLoginData.BonusFlg
				? ShowContentsAsObservable()
					.SelectMany(panel =>
					{
						panel.LoginData.SetValueAndForceNotify(Database.Instance.SaveData
							.UserLoginData);

						return panel.OnCloseObservable;
					})
					.AsUnitObservable()
				: Observable.Empty<Unit>();
		}
	}
}
