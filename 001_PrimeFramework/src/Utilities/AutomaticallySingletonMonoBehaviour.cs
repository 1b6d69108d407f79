/*
 * Lazily provides one persistent instance of T per closed generic type. Instance either finds an
 * existing component in the scene or creates a new GameObject with T. Awake lets the first
 * instance claim the slot and survive scene loads, and it destroys any later duplicates.
 */
namespace PrimeFramework.Utilities
{
	using System;
	using UnityEngine;

	/// <summary>
	/// <para>どのシーンでも、Instance呼び出しで、</para>
	/// <para>MonoBehaviour.AddComponent()なしで使用できるクラスです</para>
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class AutomaticallySingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		#region static
		
		private static bool _initialized;
		private static T _instance;
		private static bool IsInitialized
		{
			// Unity's null check treats a destroyed object as null, so destroying the instance
			// makes the next Instance access search or create again.
			get { return _initialized && _instance != null; }
		}
		
		/// <summary>
		/// <para>未初期化の場合はシーンから検索し、見つからなければ生成します。</para>
		/// </summary>
		public static T Instance
		{
			get
			{
				Initialize();
				return _instance;
			}
		}

		private static void Initialize()
		{
			if (IsInitialized)
			{
				return;
			}
			
			AutomaticallySingletonMonoBehaviour<T> instance;
			
			try
			{
				instance = FindObjectOfType<AutomaticallySingletonMonoBehaviour<T>>();
			}
			catch
			{
				var exception = new Exception("AutomaticallySingletonは生成に失敗しました。メインスレッドから実行してください");
				Debug.LogException(exception);
				throw exception;
			}
			
			if (instance == null)
			{
				var singletonObj = new GameObject(typeof(T).Name + " (AG)");
				singletonObj.AddComponent<T>();
			}
			else
			{
				// A found object has not registered yet, so its Awake is called directly here.
				// Newly created objects register through Awake during AddComponent.
				instance.Awake();
			}
		}

		
		#endregion
		
		private void Awake()
		{
			if (_instance == null)
            {
				_instance = gameObject.GetComponent<T>();
			
				_initialized = true;
				DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(this); //今設置したのを殺す
                
                Debug.LogError(
                    typeof(T) + " は既に他のGameObjectにアタッチされているため、コンポーネントを破棄しました." +
                    " アタッチされているGameObjectは " + Instance.gameObject.name + " です.");
                
                return;
            }
		}
	}
}
