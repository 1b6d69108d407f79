/*
 * Test page that reparents itself under the Transform passed as item, replacing the parent that Ui
 * assigned at creation.
 */
using PrimeFramework.URP;
using UnityEngine;

namespace PrimeFramework
{
	/// <summary>
	/// UIページのトップ
	/// UIのトップレベルペイン
	/// </summary>
	public class UiTestPage : UiPage<Transform>
	{
		protected override void InitializeEvent(string key, Transform item)
		{
			gameObject.transform.SetParent(item);

			Debug.Log("初期化");
		}
	}
}
