/*
 * Declares a single check returning whether an untyped data object passes.
 */
namespace PrimeFramework.Semantic
{
    /// <summary>
    ///     イベントのアクションの中で呼ぶことでバリデーションできる
    /// </summary>
    public interface IValidation
    {
        bool Valid(object data);
    }
}
