/*
 * Plays background music, one-shot sound effects and one looping sound effect from a single object
 * that owns all its AudioSources. Start must run before any other member: it creates the sources,
 * gives the first to BGM and the second to the loop SE, and puts the rest in a pool for one-shot
 * sounds. Each static Play method subscribes to a private observable that checks the on/off
 * switches stored in PlayerPrefs. If they allow it, the observable loads the clip through
 * AssetsManager from a folder for that kind of sound and plays it; a refusal arrives as an error
 * that is only logged. Volumes and switches are kept in PlayerPrefs and are read again whenever a
 * source is set up or reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;
using System.Linq;

namespace JALRERA.Manager
{
	using JALRERA.Utility;

	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		/// <summary>
		/// At most this many pool sources may play a clip with the same name at once; a fourth
		/// request for that name fails while other names still play.
		/// </summary>
		const int MaxDupliateSESize = 3;
		const string KeyBGM = "SoundVolume_BGM";
		const string KeySE = "SoundVolume_SE";
		/// <summary>
		/// These are used only while PlayerPrefs has no saved volume under the matching key.
		/// </summary>
		const float DefaultBGMVolume = 0.5f;
		const float DefaultSEVolume = 0.8f;

		/// <summary>
		/// Passed as the fade speed, which lowers the volume by twice this value per second; from
		/// 0.5, HIGH reaches the 0.1 cut-off in about 0.22 s and LOW in about 0.67 s.
		/// </summary>
		public const float BGM_FADE_SPEED_RATE_HIGH = 0.9f;
		public const float BGM_FADE_SPEED_RATE_LOW = 0.3f;

		AudioSource _bgmSource; // BGM用のAudioSource
		List<AudioSource> _seSourceList;// SE用のAudioSouceリスト
		AudioSource _loopSeSource; // ループSE用のAudioSource

		const int SE_SOURCE_NUM = 10;

		// サウンドのセットアップ
		void Start()
		{
			// 同じAudioListenerを操作すると警告がでてしまうので
			// 事前にAudioListenerを付けておく
			gameObject.AddComponent<AudioListener> ();

			// とりあえずAudioSourceをつくる。
			// ２つはBGMとループSE用にとっておいて…
			for (int i=0; i<SE_SOURCE_NUM + 2; i++) {
				gameObject.AddComponent<AudioSource> ();
			}

			_seSourceList = new List<AudioSource> ();
			// GetComponents returns every AudioSource on the object, including any that were
			// already attached, so indexes 0 and 1 are claimed first and the pool takes the rest
			// (ten when none existed before).
			AudioSource[] aSources = GetComponents<AudioSource> ();
			for (int i = 0; i < aSources.Length; i++) {
				aSources [i].playOnAwake = false;
				switch (i) {
				case 0:
					aSources [i].loop = true;
					_bgmSource = aSources [i];
					_bgmSource.volume = VolumeBGM;
					break;
				case 1:
					aSources [i].loop = true;
					_loopSeSource = aSources [i];
					_loopSeSource.volume = VolumeSE;
					break;
				default:
					_seSourceList.Add (aSources [i]);
					aSources [i].volume = VolumeSE;
					break;
				}
			}

		}

		// BGM再生
		#region BGM
		public static void PlayBGM(string bgmName, float fadeSpeedRate = BGM_FADE_SPEED_RATE_HIGH)
		{
			if (string.IsNullOrEmpty (bgmName))
				return;

			// Concat starts playback only after the fade completes; if the fade errors (BGM off or
			// the same track still playing), the play step never runs and the error is only logged.
			Observable.Concat(
				Instance.FadeOutBGMAsObservable(fadeSpeedRate, bgmName),
				Instance.PlayBGMAsObservable(bgmName)
			).Subscribe(
				_ => {},
				error=> error.DebugLog()
			);
		}

		IObservable<Unit> FadeOutBGMAsObservable(float fadeOutSpeed, string nextBgm = "")
		{
			return Observable.Create<Unit>(
				observer=>
				{
					// Erroring instead of completing is what keeps a following play step from
					// running.
					if(IsBGMOn == false) { 
						observer.OnError(new System.Exception("IsBGMOn: FALSE"));
					}
					else if(_bgmSource.isPlaying && _bgmSource.clip != null && _bgmSource.clip.name == nextBgm) {
						observer.OnError(new System.Exception("Same BGM..."));
					}
					else {
						if(_bgmSource.isPlaying) {
							// Each frame subtracts deltaTime × speed × 2 from the live volume.
							// Once the volume falls below 0.1, TakeWhile completes, the source
							// stops, and the volume returns to the saved setting so the next track
							// starts at full level. AddTo ties the subscription to this object's
							// lifetime.
							return Observable.EveryUpdate()
							.Select(_ => {
								return _bgmSource.volume -= Time.deltaTime * fadeOutSpeed * 2f;
							})
							.TakeWhile(vol => 0.1f <= vol)
							.DoOnCompleted(() => {
								_bgmSource.Stop();
								_bgmSource.volume = VolumeBGM;
								observer.OnCompleted();
							}).Subscribe().AddTo(this);
						}
						else {
							// When nothing is playing, the fade counts as done at once and the
							// next step can start.
							observer.OnCompleted();
						}
					}
					return Disposable.Empty;
				}
			);
		}

		IObservable<Unit> PlayBGMAsObservable(string bgmName)
		{
			return Observable.Create<Unit>(
				observer=>
				{
					if (IsBGMOn == false) {
						observer.OnError(new System.Exception("IsBGMOn: FALSE"));
					}
					else if(_bgmSource.isPlaying) {
						observer.OnError(new System.Exception("DidPlayingBGM"));
					}
					else {
						return AssetsManager.LoadingAsObservable<AudioClip>("sounds/bgm", bgmName)
						.Subscribe(
							audioClip => {
								_bgmSource.clip = audioClip;
								_bgmSource.Play();
								observer.OnCompleted();
							}
						);
					}
					return Disposable.Empty;
				}
			);
		}

		public static void StopBGM()
		{
			// Stop keeps the clip assigned, and ReStartBGM relies on that to replay it.
			Instance._bgmSource.Stop();
		}

		public static bool ReStartBGM()
		{
			if (IsBGMOn == false)
				return false;

			// With no clip ever loaded, this falls back to the Home track with a fade; otherwise
			// it plays the assigned clip. The method returns true even though that PlayBGM call
			// may later be refused.
			if (Instance._bgmSource.clip == null)
				PlayBGM("Home", BGM_FADE_SPEED_RATE_HIGH);
			else
				Instance._bgmSource.Play();

			return true;
		}


		public static void FadeOutBGM(float fadeSpeedRate = BGM_FADE_SPEED_RATE_HIGH)
		{
			// With the default empty next name, the same-track check does not match a named clip,
			// so any playing track fades out.
			Instance.FadeOutBGMAsObservable(fadeSpeedRate)
			.Subscribe(
				_ => {},
				error=> error.DebugLog()
			);
		}
		#endregion BGM




		#region SE
		public static void PlaySE(string seName, float delay = 0f)
		{
			if (string.IsNullOrEmpty (seName))
				return;

			Instance.PlaySEAsObservable(seName, delay)
			.Subscribe(
				_ => {},
				error=> error.DebugLog()
			);
		}	

		IObservable<Unit> PlaySEAsObservable(string seName, float delay = 0f)
		{
			return Observable.Create<Unit>(
				observer=>
				{
					AudioSource seSource = null;

					if (IsSoundOn == false) {
						observer.OnError(new System.Exception("IsSoundOn: FALSE"));
					}
					else if(_seSourceList.Count(se => se.isPlaying && (se.clip.name == seName)) >= MaxDupliateSESize) {						
						observer.OnError(new System.Exception("MaxDupliateSESize"));
					}
					else {
						// Takes the first idle source in pool order; when all of them play, the
						// request fails rather than cutting one off.
						seSource = _seSourceList.Find(se=> !se.isPlaying);
						if(seSource == null) {
							observer.OnError(new System.Exception("SESourceBusy"));
						}
						else {
							return AssetsManager.LoadingAsObservable<AudioClip>("sounds/se", seName)
							.Subscribe(
								audioClip => {
									// A sound asked for in the same frame may have started on this
									// source while the clip loaded; an idle one is taken instead.
									if(seSource.isPlaying)
										seSource = _seSourceList.Find(se=> !se.isPlaying) ?? seSource;
									seSource.clip = audioClip;
									// The delay is in seconds and counts from when the clip
									// finished loading, not from the PlaySE call.
									seSource.PlayDelayed(delay);
									observer.OnCompleted();
								}
							);
						}
					}
					return Disposable.Empty;
				}
			);
		}

		public static void AllStopSE()
		{
			Instance._seSourceList.ForEach(
				se=>{
					if(se.isPlaying) {
						se.Stop();
					}
				}
			);
		}

		#endregion SE





		#region LoopSE
		public static void PlayLoopSE(string loopSEName)
		{
			if (string.IsNullOrEmpty (loopSEName))
				return;

			Instance.PlayLoopSEAsObservable(loopSEName)
			.Subscribe(
				_ => {},
				error=> error.DebugLog()
			);
		}

		IObservable<Unit> PlayLoopSEAsObservable(string loopSEName)
		{
			return Observable.Create<Unit>(
				observer=>
				{
					if (IsSoundOn == false) {
						observer.OnError(new System.Exception("IsSoundOn: FALSE"));
					}
					else if(_loopSeSource.isPlaying && (_loopSeSource.clip.name == loopSEName)) {						
						observer.OnError(new System.Exception("DidPlayingLoopSe"));
					}
					else {
						return AssetsManager.LoadingAsObservable<AudioClip>("sounds/loopse", loopSEName)
						.Subscribe(
							audioClip => {
								_loopSeSource.clip = audioClip;
								_loopSeSource.Play();
								observer.OnCompleted();
							}
						);
					}
					return Disposable.Empty;
				}
			);
		}

		public static void StopLoopSE()
		{
			// Guards calls made before Start has assigned the loop source.
			if (Instance._loopSeSource != null) {
				Instance._loopSeSource.Stop ();
			}
		}
		#endregion LoopSE

		#region Switch

		public static bool IsSoundOn {
			get {
				// A missing key reads as 1, so sound and BGM start enabled.
				return PlayerPrefs.GetInt("Settings_SwitchSound", 1) == 1;
			}
		}

		public static bool IsBGMOn {
			get {
				return PlayerPrefs.GetInt("Settings_SwitchBGM", 1) == 1;
			}
		}

		public static void SwitchSound()
		{
			PlayerPrefs.SetInt("Settings_SwitchSound", (IsSoundOn ? 0 : 1));
		}

		public static void SwitchBGM()
		{
			// This only flips the stored flag; a track already playing keeps playing, and only
			// later Play calls see the change.
			PlayerPrefs.SetInt("Settings_SwitchBGM", (IsBGMOn ? 0 : 1));
		}

		#endregion Switch

		#region Volume

		public static float VolumeBGM
		{
			get 
			{
				return PlayerPrefs.GetFloat(KeyBGM, DefaultBGMVolume);
			}

			set
			{
				// Start must have run, because the BGM source is created there; the new value
				// applies to the live source at once and is also saved.
				Instance._bgmSource.volume = value;
				PlayerPrefs.SetFloat(KeyBGM, value);
			}
		}

		public static float VolumeSE
		{
			get 
			{
				return PlayerPrefs.GetFloat(KeySE, DefaultSEVolume);
			}

			set
			{
				// SEはここで設定
				Instance._seSourceList.ForEach(se => {
					se.volume = value;
				});
				// ループSEもまとめて
				Instance._loopSeSource.volume = value;
				PlayerPrefs.SetFloat(KeySE, value);
			}
		}
		#endregion Volume
	}
}
