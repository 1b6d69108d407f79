/*
 * Loads master data and save data through the authenticated API and keeps them on the shared
 * Instance, reporting each load as a ProcessMessage stream. Master data loading shows a connection
 * dialog for the whole fetch. Any error closes that dialog and shows a download error dialog, and
 * once that dialog emits, the whole load starts again with no retry limit. Save data loading
 * passes the existing SaveData object to the user API and emits one message when the call returns.
 */
using System;
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Scripts.Network;
using JALRERA.UI;
using JALRERA.Utility;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

namespace JALRERA.Manager
{
	/// <summary>
	/// 本来マスターデータだけ管理する予定だった箇所が、いろいろ管理する場所になってしまった。
	/// </summary>
	public class Database : Database<Database>
	{
		[SerializeField]
		[PrimeFramework.Utilities.Attribute.ReadOnlyField]
		public MasterData MasterData;

		[SerializeField] public SaveData SaveData = new SaveData();
		
		public static bool IsRestorationSaveData = false;

		protected override void Awake()
		{
			base.Awake();
			// Whatever MasterData was serialized on the component is replaced by an empty object,
			// so real master data only arrives through LoadMasterDataAsObservable.
			MasterData = new MasterData();
		}

		public static IObservable<ProcessMessage> InitializeMasterDataAsObservable()
		{
			// Each retry calls this method again from the start, so a fresh connection dialog
			// opens for every attempt.
			return Dialog.OpenAsObservable(Dialog.Style.NetworkConnection)
				.SelectMany(
					dialog =>
						LoadMasterDataAsObservable()
							.Do(message => { message.DebugLog(); })
							.DoOnCompleted(dialog.Dismiss)
							.Catch<ProcessMessage, System.Exception>(ex =>
							{
								// DoOnCompleted does not run when the stream errors, so the
								// connection dialog must be dismissed here or it would stay open
								// under the error dialog.
								dialog.Dismiss();

								return Dialog.OpenAsObservable(Dialog.Style.DownloadingError)
									.SelectMany(err => InitializeMasterDataAsObservable());
							})
				);
		}
		
		private static IObservable<ProcessMessage> LoadMasterDataAsObservable()
		{
			// Only the first data item reaches the observer, since OnCompleted follows it; errors
			// from the auth or fetch chain are forwarded, so the caller's retry can run.
			return Observable.Create<ProcessMessage>(
				observer =>
					ApiManager.AuthAsObservable
						.SelectMany(
							api => api.MasterData.GetMasterDataObservable())
						.Subscribe(data =>
						{
							// The data is stored before OnNext, so subscribers that read
							// Instance.MasterData on the message already see the new data.
							Instance.MasterData = data;
							observer.OnNext(new ProcessMessage("マスターデータの取得完了", 1f, 0));
							observer.OnCompleted();
						}, observer.OnError)
			);
		}

		public static IObservable<ProcessMessage> InitializeSaveDataAsObservable()
		{
			// This stream emits a message once the saved data is read, then completes; errors are
			// forwarded.
			return Observable.Create<ProcessMessage>(
				observer =>
					ApiManager.AuthAsObservable
						.SelectMany(api => api.User.GetSaveDataAsObservable(Instance.SaveData))
						.Subscribe(data =>
						{
							observer.OnNext(new ProcessMessage("セーブデータの取得完了", 1f, 0));
							observer.OnCompleted();
						}, observer.OnError)
			);
		}

		private static void LoadingErroDialog(string message)
		{
			var dialogmessage = $"<size=52>セーブデータが破損しています。</size><size=46>\n\n大変申し訳ございませんお手数ですが\n{AppData.MAIL_SUPPORT}\nまでご連絡ください。\n({message})</size>";
			Dialog.Open(DialogStyle.OK, dialogmessage, dialog =>
			{
				dialog.YesButtonOnClickAsObservable()
					.Subscribe(_ =>
					{
						SystemManager.SendMail("セーブデータの破損について");
						// After mailing, the same dialog opens again, so pressing OK never leaves
						// it.
						LoadingErroDialog(message);
					});
			});
		}
	}
}
