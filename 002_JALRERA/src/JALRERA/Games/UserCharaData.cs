/*
 * Refills itself, as a list of character rows, from the SaveCharaData array of a JSON payload
 * whenever the returned observable is subscribed, and reloads through the authenticated user API.
 * The conversion runs synchronously on subscribe, then either emits one Unit and completes or
 * forwards the exception to OnError.
 */
using System;
using System.Collections.Generic;
using UniRx;
using LitJson;
using JALRERA.Manager;

namespace JALRERA.Games
{
    public partial class UserCharaData : List<UserCharaDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // Clearing comes before parsing, so malformed JSON or a missing key leaves
                        // the list empty when OnError fires.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserCharaDataRow>>(global::PrimeFramework.Utilities.JsonNode.Parse(json)["SaveCharaData"].Raw()));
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
