/*
 * Loads Unity assets through a path-keyed in-memory cache, using Resources with an asset-bundle
 * fallback that as written always yields null. InitializeLoadingAssetBundleAsObservable runs three
 * steps in sequence: a one-time cache wipe, then manifest setup, then bundle download; the last
 * two complete at once with no work beyond setting the bundle URL. Loaded assets stay in CacheList
 * until ClearCache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AssetBundles;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace JALRERA.Manager
{
	public static class AssetsManager
	{
		/// <summary>
		/// Keyed by "bundleName/assetPath", the same string passed to Resources.LoadAsync; entries
		/// are never evicted one by one.
		/// </summary>
		private static readonly Dictionary<string, Object> CacheList = new Dictionary<string, Object>();
		
		public static void ClearCache()
		{
			CacheList.Clear();
		}
		
		private static IObservable<Unit> VersionCheckOnClearCacheAsObservable()
		{
			return Observable.Create<Unit>(observer =>
			{
				// Once the current cache is marked removed by CurrentCacheRemove below, emit one
				// item and finish so the wipe never repeats.
				if (Utility.AppSettings.AssetBundle.IsCurrentCacheRemoved())
				{
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					return Disposable.Empty;
				}

				// Otherwise poll each frame until Caching.ready; the wipe runs on completion, so
				// the disk cache is cleared only after Unity's cache system is ready, and the flag
				// set last makes later runs skip it.
				return Observable.IntervalFrame(1)
					.TakeWhile(_ => Caching.ready == false)
					.AsUnitObservable()
					.DoOnCompleted(() =>
					{
						Debug.Log("Clear Cache");
						ClearCache();
						Caching.defaultCache.ClearCache();
	                    Utility.AppSettings.AssetBundle.CurrentCacheRemove();
					})
					.Subscribe(observer);
			});
		}
		
		public static IObservable<Unit> InitializeLoadingAssetBundleAsObservable()
		{
			// Concat subscribes each step only after the previous completes, so the wipe finishes
			// before manifest setup; SetSourceAssetBundleURL, however, runs when this method is
			// called, before any subscription.
			return
				VersionCheckOnClearCacheAsObservable()
					.Concat(InitializeAssetBundleManifestAsObservable())
					.Concat(DownloadingAssetBundlesAsObservable().AsUnitObservable());
		}

		private static IObservable<DownloadingAssets> DownloadingAssetBundlesAsObservable()
		{
			return Observable.Create<DownloadingAssets>(observer =>
			{
				Debug.Log("Escape: Asset bundle download");
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		private static IObservable<Unit> InitializeAssetBundleManifestAsObservable()
		{
			AssetBundleManager.SetSourceAssetBundleURL(Utility.AppSettings.AssetBundle.Path);
			return Observable.Create<Unit>(observer =>
			{
				Debug.Log("Escape: Asset bundle manifest download");
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> LoadingResourceAsObservable<T>(string bundleName, string assetPath) where T : Object
		{
			return Observable.Create<T>(observer =>
			{
				var path = bundleName + "/" + assetPath;
				if (CacheList.ContainsKey(path))
				{
					observer.OnNext(CacheList[path] as T);
					observer.OnCompleted();
					return Disposable.Empty;
				}
				
				return Resources.LoadAsync<T>(path)
					.AsObservable()
					.Subscribe(operation =>
					{
						// Unfinished operations are ignored; only a completed request ends the
						// stream.
						if (!operation.isDone)
						{
							return;
						}

						if (operation is ResourceRequest request && request.asset != null)
						{
							// Checked again because another load of the same path may have
							// finished and cached it since the check above.
							if (!CacheList.ContainsKey(path))
							{
								CacheList.Add(path, request.asset);
							}
							
							observer.OnNext(request.asset as T);
							observer.OnCompleted();
						}
						else
						{
							observer.OnError(new System.Exception("Nothing"));
						}
					 });
			});
		}
		
		public static IObservable<T> LoadingAssetBundleAsObservable<T>(string bundleName, string assetPath) where T : UnityEngine.Object
		{
			return Observable.Create<T>(observer =>
			{
				Debug.Log("UseAssetBundle is FALSE");
				observer.OnNext(null);
				observer.OnCompleted();

				return Disposable.Empty;
			});
		}

		public static IObservable<T> LoadingAsObservable<T>(string bundleName, string assetPath, bool isResources = false) where T : UnityEngine.Object
		{
			return Observable.Create<T>(observer =>
			{
				return LoadingResourceAsObservable<T>(bundleName, assetPath).Subscribe(observer.OnNext,
				exception =>
				{
					if (isResources)
					{
						Debug.Log("Resources is FALSE");
						observer.OnNext(null);
						observer.OnCompleted();
						return;
					}

					// Without isResources, a failed Resources load falls back to asset-bundle
					// loading, which as shown also emits null.
					LoadingAssetBundleAsObservable<T>(bundleName, assetPath).Subscribe(observer);
				}, observer.OnCompleted);
			});
		}

		public static IObservable<Sprite> LoadingSpriteAtlasAsObservable(string atlasName, string spriteName, bool isResources = false)
		{
			return LoadingAsObservable<SpriteAtlas>("sprites", atlasName, isResources)
				.Select(spriteAtlas => spriteAtlas.GetSprite(spriteName));
		}
	}
}
