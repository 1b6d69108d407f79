/*
 * Holds the player's wallet and profile fields and fills them from a server JSON response.
 * JsonConvertAsObservable does its parsing when subscribed, then emits one Unit and completes, or
 * reports the exception through OnError. ReloadAsObservable waits for authentication and passes
 * this instance to the user API's base-data call. Saving and deleting throw NotSupportedException.
 */
using System;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;
using UnityEngine;

namespace JALRERA.Games
{
	[Serializable]
	public class BaseData : IDataContent
	{
		public string Name = string.Empty;
		public int CharacterId;
		public int DiaToll;
		public int DiaFree;
		public long Money;
		public int MoneyLevel;
		public int CharacterTicket;
		public int GachaTicket;
		public int OsId;
		public bool FirstBuyFlg;
		public string AppVersion = string.Empty;

		/// <summary>
		/// The getter reads TutorialManager's own state. Setting true jumps the tutorial to
		/// Complete, and setting false does nothing.
		/// </summary>
		public bool TutorialCompleted
		{
			get { return TutorialManager.IsCompleted; }
			set
			{
				if(value) TutorialManager.CurrentIndex = TutorialManager.Index.Complete;
			}
		}

		public int DiaTotal
		{
			get { return DiaFree + DiaToll; }
		}

		public IObservable<Unit> JsonConvertAsObservable(string source)
		{
			return Observable.Create<Unit>(observer =>
			{
				try
				{
					// Fields are assigned one at a time, so a read that throws partway leaves the
					// earlier fields already overwritten. OsId and AppVersion are never read here.
					var saveData = PrimeFramework.Utilities.JsonNode.Parse(source)["SaveData"];
					Name = saveData["Name"].ToString();
					CharacterId = saveData["SelectCharaID"].ToInt();
					DiaToll = saveData["Dia"].ToInt();
					DiaFree = saveData["FreeDia"].ToInt();
					// Money is taken from the response only once the tutorial is past its Money
					// step; before that it is forced to 0. CharacterTicket follows the same rule
					// with the CharaTicket step.
					Money = (TutorialManager.CurrentIndex > TutorialManager.Index.Money) ? saveData["Money"].ToLong() : 0;
					MoneyLevel = saveData["MoneyLevel"].ToInt();
					CharacterTicket = (TutorialManager.CurrentIndex > TutorialManager.Index.CharaTicket) ? saveData["CharaTicket"].ToInt() : 0;
					GachaTicket = saveData["GachaTicket"].ToInt();
					FirstBuyFlg = saveData["FirstBuyFlg"].NumToBool();

					observer.OnNext(Unit.Default);
					observer.OnCompleted();
				}
				catch (Exception exception)
				{
					observer.OnError(exception);
				}

				return Disposable.Empty;
			});
		}

		public IObservable<Unit> SaveAsObservable()
		{
			throw new System.NotSupportedException();
		}

		public IObservable<Unit> ReloadAsObservable()
		{
			return ApiManager.AuthAsObservable.SelectMany(api => api.User.BaseUserDataAsObservable(this));
		}

		public IObservable<Unit> DeleteAsObservable()
		{
			throw new System.NotSupportedException();
		}
	}
}
