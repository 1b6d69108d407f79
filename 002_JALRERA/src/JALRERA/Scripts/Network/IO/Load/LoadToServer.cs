/*
 * Loads master data from the server once ApiManager reports authentication, and casts the result
 * to T through object.
 */
using System;
using UniRx;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Scripts.Network.IO.Load
{
    public class ServerLoadCancelException : Exception
    {
        public ServerLoadCancelException(string message)
            : base(message)
        { 
        }
    }
    
    /// <summary>
    /// サーバーからロードする
    /// </summary>
    public class LoadToServer<T> : ILoad<T>
    {
        /// <summary>
        /// Ignores condition; T must match the runtime type returned by GetMasterDataObservable,
        /// otherwise the cast in Select fails for that value.
        /// </summary>
        public IObservable<T> LoadAsObservable(ILoadCondition condition = null)
        {
            return Observable.Create(
                (IObserver<T> observer) =>
                {
                    return ApiManager.AuthAsObservable
                        .SelectMany(
                            (api) =>
                            {
                                return api.MasterData.GetMasterDataObservable();
                            }
                        )
                        .Select((masterData) => (T)(object)masterData)
                        .Subscribe(observer);
                }
            );
        }
    }
}
