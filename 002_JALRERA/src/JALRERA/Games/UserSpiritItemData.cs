/*
 * Rebuilds its spirit item rows from the SaveSpItemData array of a JSON payload when the
 * conversion observable is subscribed. It then emits one Unit and completes, or forwards the
 * exception. This type offers no reload of its own.
 */
using System;
using System.Collections.Generic;
using LitJson;
using JALRERA.Manager;
using PrimeFramework.Utilities;
using UniRx;

namespace JALRERA.Games
{
    public partial class UserSpiritItemData : List<UserSpiritItemDataRow>, IDataContent
    {
        public IObservable<Unit> JsonConvertAsObservable(string json)
        {
            return Observable.Create<Unit>
            (
                (IObserver<Unit> observer) =>
                {
                    try
                    {
                        // Rows are cleared before parsing, so a failure leaves none.
                        this.Clear();
                        this.AddRange(JsonMapper.ToObject<List<UserSpiritItemDataRow>>(global::PrimeFramework.Utilities
                            .JsonNode.Parse(json)["SaveSpItemData"].Raw()));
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
