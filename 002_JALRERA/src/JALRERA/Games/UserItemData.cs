/*
 * Replaces its item rows with the SaveItemData array of a JSON payload on each subscription to the
 * conversion observable. It then emits one Unit and completes, or forwards any exception through
 * OnError. ReloadAsObservable chains authentication into the item user-data call, passing this
 * list as the argument.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JALRERA.Manager;
using PrimeFramework.Utilities;
using UniRx;

namespace JALRERA.Games
{
    public partial class UserItemData : List<UserItemDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // Clearing precedes parsing, so bad input leaves the list empty.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserItemDataRow>>(global::PrimeFramework.Utilities.JsonNode.Parse(json)["SaveItemData"].Raw()));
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
                        .SelectMany(api => api.User.ItemUserDataAsObservable(this));
        }
    }
}
