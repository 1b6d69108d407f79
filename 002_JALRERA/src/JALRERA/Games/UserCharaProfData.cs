/*
 * Rebuilds its list of profile rows from the SaveProfileData array of a JSON payload each time the
 * returned observable is subscribed. It signals one Unit and then completion, or the exception on
 * failure. ReloadAsObservable waits for authentication and then hands this instance to the user
 * API.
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
    public partial class UserCharaProfData : List<SaveProfileData>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // The list is cleared first, so a failed parse leaves no rows behind.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<SaveProfileData>>(global::PrimeFramework.Utilities
                            .JsonNode.Parse(json)["SaveProfileData"].Raw()));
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
                .SelectMany(api => api.User.CharacterUserDataAsObservable(this));
        }
    }
}
