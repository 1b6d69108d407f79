/*
 * Shows one chapter button in a character's story list. `CreateAsObservable` spawns the row and
 * pushes its chapter. `Start` makes a click open `CharaStoryDetail` with this row's property and
 * turns a selection event into a click. When data arrives, `Start` decides whether the chapter is
 * released and sets the label, its colour and the premium star.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;
using JALRERA.Games.UI.Utages;

namespace JALRERA.Games
{
	public class CharaStoryRow : ContentChildren<CharaStoryRow>
	{
		[SerializeField] Image _imgBackground;
		[SerializeField] TextMeshProUGUI _txtChapter;
		[SerializeField] Button _btnContents;
        [SerializeField] RawImage _imgPremiumStar;

		public ReactiveProperty<CharaStoryData> CharaStoryData = new ReactiveProperty<CharaStoryData>();

		public static IObservable<CharaStoryRow> CreateAsObservable(CharaStoryData charaStoryData)
		{
			return ContentChildren<CharaStoryRow>.CreateAsObservable()
				.Do(row => row.CharaStoryData.SetValueAndForceNotify(charaStoryData));
		}

		void Start()
		{
			targetObject = _btnContents.gameObject;

			_btnContents.OnClickAsObservable()
				.Where(_ => !CharaStoryData.Value.IsEmpty())
				.Subscribe(_ =>
				{
                    JALRERA.Manager.AnalyticsManager.SelectContent("ボタン", CharaStoryData.Value.Chapter + "章");
                    SoundManager.PlaySE("OK", 0f);
					CharaStoryDetail.ShowContentsAsObservable().Subscribe(detail =>
					{
						// The property object itself is handed over, so the detail reads the same
						// value as this row.
						detail.CharaStoryData = CharaStoryData;
					});
				});

			// A selection presses the button only while it is active and interactable, so a locked
			// chapter cannot be opened this way.
			selectedObserver
				.Where(_ =>_btnContents.isActiveAndEnabled && _btnContents.interactable)
				.Subscribe(_ => _btnContents.onClick.Invoke());

			CharaStoryData
				.Where(a => !a.IsEmpty())
				.Subscribe(data =>
				{
					var isRelease = data.IsReleased();
					// For the last chapter, release follows `IsLevelMax` instead of `IsReleased`
					// whenever save data exists.
					if(data.Chapter == data.CharacterRow().MaxChapter)
					{
						var charaData = data.CharacterData();
						if(charaData != null)
						{
							isRelease = charaData.IsLevelMax();
						}
					}

					// Debug builds treat every chapter as released.
					isRelease = AppSettings.IsDebugBuild ? true : isRelease;

					_btnContents.interactable = isRelease;
					_txtChapter.SetTextKeyFormat("Chapter", data.Chapter.ToString());
					_txtChapter.color = isRelease ? Colors.lightYellow : Color.white;

                    // Only locked rows touch the star, which shows when the premium still is
                    // already unlocked; released rows leave it as it was.
                    if (!isRelease) { _imgPremiumStar.gameObject.SetActive(data.IsPremiumReleased()); }

				}).AddTo(this);
		}
	}
}
