/*
 * Records the status of one action, which starts at None, together with the owner passed at
 * construction. Callers move it through the Status values with SetStatus and read it back with
 * GetStatus.
 */
namespace PrimeFramework.Utilities
{
    /// <summary>
    ///     一つのアクションの実行結果を格納するクラス。
    ///     レスポンスが必要な箇所に使う。
    /// </summary>
    public class ResultStatus : IResultStatus
    {
        private Status _status;

        /// <summary>
        ///     このクラスは void を返さなければいけない時に使うべき。
        /// </summary>
        /// <param name="owner">ステータスを設定したオブジェクト</param>
        public ResultStatus(object owner)
        {
            Owner = owner;
        }

        public Status GetStatus()
        {
            return _status;
        }

        /// <summary>
        /// The owner is fixed at construction because the setter is private.
        /// </summary>
        public object Owner { get; private set; }

        /// <param name="status">アクションの状態を設定して下さい</param>
        public void SetStatus(Status status)
        {
            _status = status;
        }

        public enum Status
        {
            None,
            Processing,
            Ok,
            Failed
        }
    }
}
