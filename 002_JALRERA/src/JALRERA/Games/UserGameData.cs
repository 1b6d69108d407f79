/*
 * Holds game timing state, kept as numeric strings, plus a slot counter, all refreshed from the
 * SaveGameData JSON object when the conversion observable is subscribed. The string times are read
 * back as doubles, and reloading goes through the authenticated user API with this instance as its
 * argument.
 */
using System;
using LitJson;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserGameData : IDataContent
    {
        public string StreetTime;
        public string SlotTime;
        public int SlotCount;

        public double StreetTimeToDouble()
        {
            double result;
            // Null or non-numeric text gives 0 instead of throwing; SlotTimeToDouble follows the
            // same rule.
            return double.TryParse(StreetTime, out result) ? result : 0;
        }

        public double SlotTimeToDouble()
        {
            double result;
            return double.TryParse(SlotTime, out result) ? result : 0;
        }

        public IObservable<Unit> JsonConvertAsObservable(string source)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        JsonNode json = JsonNode.Parse(source)["SaveGameData"];
                        // An absent or empty SaveGameData object leaves all three fields
                        // unchanged, yet subscribers still receive OnNext and completion.
                        if (json != null && 0 < json.Count)
                        {
                            StreetTime = json["StreetTime"].ToString();
                            SlotTime = json["SlotTime"].ToString();
                            SlotCount = json["SlotCount"].ToInt();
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

        public IObservable<Unit> ReloadAsObservable()
        {
            return ApiManager.AuthAsObservable
                        .SelectMany(api => api.User.GameUserDataAsObservable(this));
        }
    }
}
