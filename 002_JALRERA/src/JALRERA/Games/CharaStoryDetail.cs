/*
 * Opens as a popup for one story chapter and offers three ways to play it. `Start` logs the screen
 * and wires the All, Last and Premium buttons to `OpenChapter`. When `CharaStoryData` holds a
 * non-empty chapter, `Start` sets the localized texts and decides between the premium play button
 * and the premium purchase button. `OpenChapter` hides the menu and footer, fades out the BGM and
 * waits for unused assets to unload. It then switches the menu to the reflection screen and opens
 * the scenario with the settings from `GetReflectionData`.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using System.Linq;
using JALRERA.Manager;
using JALRERA.Games.UI.Utages;
using JALRERA.UI;
using JALRERA.Utility;

namespace JALRERA.Games
{
	public class CharaStoryDetail : JALRERA.UI.TweenBaseObject<CharaStoryDetail>
	{
		[SerializeField] TextMeshProUGUI _txtTitle;
        [SerializeField] TextMeshProUGUI _txtDetail;
		[SerializeField] Button _btnAllPlay;
        [SerializeField] TextMeshProUGUI _txtAllPlay;
        [SerializeField] Button _btnLastPlay;
        [SerializeField] TextMeshProUGUI _txtLastPlay;
        [SerializeField] Button _btnSpecialPlay;
        [SerializeField] TextMeshProUGUI _txtSpecialPlay;
        [SerializeField] Button _btnPremiumPurchase;
        [SerializeField] TextMeshProUGUI _txtPremiumPurchase;

		/// <summary>
		/// Left null here; `CharaStoryRow` assigns its own property object, so this popup and the
		/// row share one source.
		/// </summary>
		public ReactiveProperty<CharaStoryData> CharaStoryData;

		/// <summary>
		/// Chooses the start point and the premium flag in `GetReflectionData`.
		/// </summary>
		enum PlayMode
		{
			All,
			Last,
			Premium
		}

		protected override void Start()
		{
            base.Start();

            JALRERA.Manager.AnalyticsManager.ContentScreen("キャラクターシナリオ再生", "DevilStoryDetail");

			_btnAllPlay.OnClickAsObservable().Subscribe(_ => {
                JALRERA.Manager.AnalyticsManager.SelectContent("ボタン", "すべて再生");
				OpenChapter(PlayMode.All);
			});
			_btnLastPlay.OnClickAsObservable().Subscribe(_ => {
                JALRERA.Manager.AnalyticsManager.SelectContent("ボタン", "最後だけ");
				OpenChapter(PlayMode.Last);
			});
			_btnSpecialPlay.OnClickAsObservable().Subscribe(_ => {
                JALRERA.Manager.AnalyticsManager.SelectContent("ボタン", "プレミアム");
				OpenChapter(PlayMode.Premium);
			});

			CharaStoryData
				.Where(a => !a.IsEmpty())
				.Subscribe(storyData => {

                    _txtTitle.SetTextKeyFormat("ChapterDetailTitle", storyData.Chapter.ToString());
                    _txtDetail.SetTextKey("SelectPlay");
                    _txtAllPlay.SetTextKey("AllPlay");
                    _txtLastPlay.SetTextKey("LastPlay");
                    _txtSpecialPlay.SetTextKey("SpecialPlay");
                    _txtPremiumPurchase.SetTextKey("PhachasePremiumStory");

                    // Both premium buttons start hidden, so a chapter with no premium route shows
                    // only All and Last.
                    _btnSpecialPlay.gameObject.SetActive(false);
                    _btnPremiumPurchase.gameObject.SetActive(false);

                    if (storyData.CharacterData() != null)
                    {
                        // プレミアムルート取得
                        var charaStill = CharaStills.MasterRows(storyData.CharacterID).Find(row => row.Chapter == storyData.Chapter && row.IsSpecial);
                        if (charaStill != null)
                        {
                            if (charaStill.IsSpecial)
                            {
                                // Branches on whether the player has unlocked this still.
                                if (storyData.CharacterData().IsPremiumReleased(charaStill.ID))
                                {
                                    // プレミアムストーリー解放済み
                                    if (storyData.Chapter < storyData.CharacterData().ScenarioLevelsRow().Chapter || storyData.CharacterData().IsLevelMax())
                                    {
                                        // プレミアムストーリーボタン表示
                                        _btnSpecialPlay.gameObject.SetActive(true);
                                        _btnPremiumPurchase.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        // ノーマルストーリー解放のために表示ON OFF
                                        _btnSpecialPlay.gameObject.SetActive(true);
                                        // The button is shown but disabled until the normal story
                                        // of this chapter is released.
                                        _btnSpecialPlay.interactable = false;
                                        _btnPremiumPurchase.gameObject.SetActive(false);
                                    }
                                }
                                else
                                {
                                    // プレミアム購入ボタン表示
                                    _btnPremiumPurchase.OnClickAsObservable().Subscribe(__ =>
                                    {
                                        JALRERA.Manager.AnalyticsManager.SelectContent("ボタン", "プレミアム購入");
                                        CharaPremiumDetail.ShowContentsAsObservable().Subscribe(detail =>
                                         {
                                             detail.CharacterData.SetValueAndForceNotify(storyData.CharacterData());
                                             detail.CharaStillData.SetValueAndForceNotify(charaStill);
                                             // Closing the purchase popup also deactivates this
                                             // one.
                                             detail.OnCloseStart += () => { gameObject.SetActive(false); };
                                         });
                                    });

                                    _btnSpecialPlay.gameObject.SetActive(false);
                                    _btnPremiumPurchase.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }).AddTo(this);
		}

		UtageHellTalk.ReflectionData GetReflectionData(PlayMode playMode)
		{
			// All keeps the constructor values. Last and Premium set `StartEP` to 10, and Premium
			// also sets `IsPremium`.
			var reflectionData = new UtageHellTalk.ReflectionData(CharaStoryData.Value.CharacterID, CharaStoryData.Value.Chapter, 1, false);
			if(playMode == PlayMode.Last)
			{
				reflectionData.StartEP = 10;
			}
			if(playMode == PlayMode.Premium)
			{
				reflectionData.StartEP = 10;
				reflectionData.IsPremium = true;
			}
			return reflectionData;
		}

		void OpenChapter(PlayMode playMode)
		{
            SoundManager.PlaySE("OK", 0f);
            // The menu canvas and the footer are turned off before the unload, so they are hidden
            // before the scenario opens.
            UIManager.MenuUiCanvas.enabled = false;
			UIManager.Footer.gameObject.SetActive(false);
			SoundManager.FadeOutBGM(0.9f);

			// Switching the menu and opening the scenario wait until the asset unload completes;
			// the chain only runs because of the final `Subscribe()`.
			Resources.UnloadUnusedAssets().AsObservable().DoOnCompleted(() =>
			{
				UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.HellTalkReflection);
				// `GetReflectionData` reads `CharaStoryData.Value` at this moment, after the
				// unload has finished.
				FindObjectOfType<HomeScene>().HellTalk.OpenReflection(GetReflectionData(playMode));
			}).Subscribe();
		}
	}
}
