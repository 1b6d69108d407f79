using UniRx;

namespace PrimeFramework.Semantic
{
    /// <summary>
    ///     保存対象のクラスにシリアライザーを登録する。
    ///     保存対象のクラスは必ずこれを継承する必要がある。
    ///     アクションに渡されたシリアライザーを使ってセーブ、ロードを記述する。
    /// </summary>
    public interface ISaver
    {
        /// <summary>
        ///     シリアライザーを登録する。このインターフェイスを継承したクラス側でこのメソッドを使う。
        /// </summary>
        IObservable<System.Action<ISerializer>> AddSerializableAsObsavable();
    }
}
