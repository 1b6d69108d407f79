/*
 * Holds avatar rows that pair an ItemID with a CharacterID, filled from the "SaveAvatarData" array
 * of a server response. Conversion emits one Unit and completes, or reports the parse error
 * through OnError. Save and delete throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using LitJson;
using UniRx;
using PrimeFramework.Utilities;

namespace JALRERA.Games
{
    [Serializable]
    public class UserAvatarDataRow
    {
        public int ItemID;
        public int CharacterID;
    }

    [Serializable]
    public class UserAvatarData : List<UserAvatarDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>(observer =>
            {
                try
                {
                    // Rows are replaced rather than merged, and the list is cleared even if the
                    // parse then throws.
                    this.Clear();
                    this.AddRange(
                        JsonMapper.ToObject<List<UserAvatarDataRow>>(
                            global::PrimeFramework.Utilities.JsonNode.Parse(json)["SaveAvatarData"].Raw()));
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
            // Refreshes this list through the user API's character data call once authentication
            // has succeeded.
            return ApiManager.AuthAsObservable.SelectMany(api => api.User.CharacterUserDataAsObservable(this));
        }

        public IObservable<Unit> DeleteAsObservable()
        {
            throw new System.NotSupportedException();
        }
    }
}
