/*
 * Keeps the user's questionnaire rows, replaced wholesale from the UserEnquetes JSON array
 * whenever the conversion observable is subscribed. Subscription runs synchronously and returns an
 * empty disposable, so there is nothing to cancel. Reloading first waits for ApiManager
 * authentication, then passes this list to the enquete user-data call.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserEnqueteData : List<UserEnqueteDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // The old rows are dropped before parsing, so an error leaves the list
                        // empty.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserEnqueteDataRow>>(global::PrimeFramework.Utilities.JsonNode.Parse(json)["UserEnquetes"].Raw()));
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
                        .SelectMany(api => api.User.EnqueteUserDataAsObservable(this));
        }
    }
}
