/*
 * Replaces its reward rows with the SaveRewardData array of a JSON payload on each subscription to
 * the conversion observable. It then emits one Unit and completes, or passes the exception to
 * OnError. ReloadAsObservable waits for authentication before the reward user-data call receives
 * this list.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserRewardData : List<UserRewardDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // Clearing first means an error leaves the list empty.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserRewardDataRow>>(JsonNode.Parse(json)["SaveRewardData"].Raw()));
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }
                    return Disposable.Empty;
                }
            );
        }

        public IObservable<Unit> ReloadAsObservable()
        {
            return ApiManager.AuthAsObservable
                        .SelectMany(api => api.User.RewardUserDataAsObservable(this));
        }
    }
}
