/*
 * Holds the player's per-area unlock state, filled from the "SaveAreaData" array of a server
 * response. Each row counts released slots, which reach the maximum at 4, and CanDispatch compares
 * that count with the owned summons already placed in the area. Reload goes through the user API
 * after authentication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using LitJson;
using UniRx;
using PrimeFramework.Utilities;

namespace JALRERA.Games
{
	[Serializable]
	public class UserAreaDataRow
	{
		private const int MaxRelease = 4;

		public int AreaID;
		public int ReleaseCount;


		public bool IsEmpty()
		{
			return (AreaID == 0);
		}

		public bool IsReleased()
		{
			return 0 < ReleaseCount;
		}

		public bool IsMaxExpansion()
		{
			// Counts as max once ReleaseCount reaches 4 or more.
			return IsReleased() && !(MaxRelease > ReleaseCount);
		}

		public bool IsExtensions(int index = 0)
		{
			return index < ReleaseCount;
		}

		public bool CanDispatch()
		{
			// For example, with ReleaseCount 2 and two owned summons already in this AreaID, the
			// result is false.
			return IsReleased() && SummonCharacters.SaveData().Count(row => row.AreaID == AreaID) < ReleaseCount;
		}

	}

	[Serializable]
	public class UserAreaData : List<UserAreaDataRow>, IDataContent
	{
		public IObservable<Unit> JsonConvertAsObservable(string json)
		{
			return Observable.Create<Unit>(observer =>
			{
				try
				{
					this.Clear();
					// The list is cleared first, so if parsing throws, it is left empty and the
					// error goes to OnError.
					this.AddRange(JsonMapper.ToObject<List<UserAreaDataRow>>(JsonNode.Parse(json)["SaveAreaData"].Raw()));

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
			return ApiManager.AuthAsObservable.SelectMany(api => api.User.AreaUserDataAsObservable(this));
		}

		public IObservable<Unit> DeleteAsObservable()
		{
			throw new System.NotSupportedException();
		}
	}
}
