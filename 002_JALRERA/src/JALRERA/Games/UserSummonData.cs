/*
 * Replaces its summon rows with the SaveSummonData array of a JSON payload on every subscription
 * to the conversion observable, then signals one Unit and completion, or the error. It reloads by
 * passing this list to the summon user-data call after authentication.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JALRERA.Manager;
using PrimeFramework.Utilities;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserSummonData : List<UserSummonDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // Clearing comes first, so a parse error leaves the list empty.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserSummonDataRow>>(global::PrimeFramework.Utilities.JsonNode.Parse(json)["SaveSummonData"].Raw()));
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
                        .SelectMany(api => api.User.SummonUserDataAsObservable(this));
        }
    }
}
