/*
 * Pairs Execute with Unexecute, so an action can be applied and reverted.
 */
namespace PrimeFramework.Statement.Command
{
    /// <summary>
    ///     処理をストリーム化で実行するコンテナ
    /// </summary>
    public interface ICommand
    {
        void Execute();
		
        void Unexecute();
    }
}
