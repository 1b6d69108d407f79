/*
 * Refills the present box list from the PresentBoxData array of a JSON payload whenever the
 * conversion observable is subscribed, then signals one Unit and completion, or the error.
 * Reloading waits for authentication, then hands this list to the present user-data call.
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
    public partial class UserPresentBoxData : List<UserPresentBoxRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // Existing rows are removed first, so a parsing failure leaves the box
                        // empty.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserPresentBoxRow>>(global::PrimeFramework.Utilities.JsonNode.Parse(json)["PresentBoxData"].Raw()));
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
                        .SelectMany(api => api.User.PresentUserDataAsObservable(this));
        }
    }
}
