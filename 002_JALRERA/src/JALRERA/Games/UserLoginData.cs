/*
 * Reads the login bonus state from the LoginData JSON object when the conversion observable is
 * subscribed, and reports success with one Unit or the caught exception through OnError.
 */
using System;
using LitJson;
using JALRERA.Manager;
using PrimeFramework.Utilities;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserLoginData : IDataContent
    {
        public bool BonusFlg;
        public int UserContinuous;

        public IObservable<Unit> JsonConvertAsObservable(string source)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        JsonNode json = JsonNode.Parse(source)["LoginData"];
                        BonusFlg = json["BonusFlg"].NumToBool();
                        // UserContinuous is read only when the bonus flag is set; otherwise it
                        // keeps its earlier value.
                        if (BonusFlg)
                        {
                            UserContinuous = json["UserContinuous"].ToInt();
                        }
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
    }
}
