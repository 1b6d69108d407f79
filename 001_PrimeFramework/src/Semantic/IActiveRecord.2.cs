using UniRx;

namespace PrimeFramework.Semantic
{
    /// <summary>
    ///     スクリプタブルオブジェクトの一部のデータを保存する処理を加える。
    /// </summary>
    public interface IActiveRecord<T> where T : class
    {
        /// <summary>
        /// Save and load are exposed as streams for asynchronous completion.
        /// </summary>
        IObservable<Unit> SaveAsObservable();

        IObservable<Unit> LoadAsObservable();
    }
}
