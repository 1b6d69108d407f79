/*
 * Static fields of a generic class exist once per closed type, so each Database<T> has its own
 * Binder. Instance returns whatever that Binder's AutomaticFetchOfManager<T> yields.
 */
using PrimeFramework.DI;

namespace PrimeFramework.Semantic
{
	/// <summary>
	/// <para>データベースのファサード</para>
	/// </summary>
	public abstract class Database<T> : DontDestroyedManager where T : DontDestroyedManager
	{
		/// <summary>
		/// 同タイプのバインダー
		/// </summary>
		private static readonly Binder Binder = new Binder();
		
		protected Database()
		{
			
		}

		/// <summary>
		/// <para>データベースのインスタンスを取得します。</para>
		/// <para>ロードなどはしません。</para>
		/// </summary>
		public static T Instance
		{
			get
			{
				return Binder.AutomaticFetchOfManager<T>();
			}
		}
	}
}
