/*
 * Holds the summon character from the SummonCharacters JSON object. Each subscription to the
 * conversion observable overwrites all four fields, then emits one Unit and completes.
 */
using System;
using LitJson;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public partial class UserSummonGachaData : IDataContent
    {
        public int ID;
        public int TypeID;
        public int Rare;
        public string Name;

        public IObservable<Unit> JsonConvertAsObservable(string source)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        JsonNode json = JsonNode.Parse(source)["SummonCharacters"];
                        // An exception partway through leaves the earlier fields new and the later
                        // ones old before OnError is raised.
                        ID     = json["ID"].ToInt();
                        TypeID = json["TypeID"].ToInt();
                        Rare   = json["Rare"].ToInt();
                        Name   = json["Name"].ToString();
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
