/*
 * Singleton entry point that creates UI pages from prefabs under Resources. Create loads the
 * prefab at the key path and requires a UiPage<T> on it. It then parents the page under this
 * object, renames it and runs its one-time initialization with the item.
 */
using System;
using PrimeFramework.Utilities;
using UnityEngine;

namespace PrimeFramework.URP
{
	/// <summary>
	/// UIのファサード。
	/// ここからUIのインスタンス生成を行います。
	/// </summary>
	public sealed class Ui : AutomaticallySingletonMonoBehaviour<Ui>
	{
		private UiPage<T> FetchUiPage<T>(string prefabPath, T item)
		{
			var prefab = Resources.Load(prefabPath);
			// A missing prefab and a missing component both log an error and return null. In the
			// second case the instance is destroyed first.
			var instance = prefab == null ? null : Instantiate(prefab) as GameObject;
			if (instance == null)
			{
				Debug.LogError(string.Format("{0}に該当するプレファブがありませんでした", prefabPath));
				return null;
			}
			
			var uiPage = instance.GetComponent<UiPage<T>>();
			if (uiPage == null)
			{
				Debug.LogError("UiPageを継承したクラスがプレファブにありませんでした");
				Destroy(instance);
				return null;
			}
			
			instance.transform.SetParent(transform);
			return uiPage;
		}
		
		/// <summary>
		/// UIの生成を行います。
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="item"></param>
		/// <param name="openAction"></param>
		public void Create<T>(string key, T item, Action<UiPage<T>> openAction = null)
		{
			if (openAction == null)
			{
				openAction = page =>
				{
					//これでOK
				};
			}

			var uiPage = FetchUiPage(key, item);
			if (uiPage == null)
			{
				return;
			}
			
			// Example: a clone named Page(Clone) created with key ui/Title is renamed
			// Page(Clone)(ui/Titleプレファブ).
			uiPage.gameObject.name = string.Format("{0}({1}プレファブ)", uiPage.gameObject.name, key);
			uiPage.OnceInitialize(key, item, openAction);
		}
	}
}
