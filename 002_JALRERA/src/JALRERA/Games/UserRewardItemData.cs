/*
 * Holds the single reward item from the RewardItem JSON object, refreshed on each subscription to
 * the conversion observable. An ID of 0 marks it as empty.
 */
using System;
using LitJson;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserRewardItemData : IDataContent
    {
        public int ID;
        public int Value;
        public int ItemCategory;

        public bool IsEmpty()
        {
            return ID == 0;
        }

        public IObservable<Unit> JsonConvertAsObservable(string source)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        JsonNode json = JsonNode.Parse(source)["RewardItem"];
                        // Fields are set one by one, so an exception midway leaves the earlier
                        // ones updated and the later ones old before OnError fires.
                        ID = json["ID"].ToInt();
                        Value = json["Value"].ToInt();
                        ItemCategory = json["ItemCategory"].ToInt();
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
