/*
 * Presents a view for buying one premium story chapter with gems and, after a purchase, offers to
 * play it. The caller fills CharaStillData and CharacterData. The still subscription loads the
 * chapter banner and, nested inside it, watches the character data to switch the view to a
 * purchased state. The purchase button compares the gem total with the fixed cost. It then either
 * calls the purchase API and runs the follow-up steps when that completes, or sends the player
 * through a shortage dialog into the credit list.
 */
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Games.UI.Utages;
using TMPro;
using JALRERA.Manager;

namespace JALRERA.Games
{
    public class CharaPremiumDetail : TweenBaseObject<CharaPremiumDetail>
    {
        /// <summary>
        /// Gem price of one premium story.
        /// </summary>
        const int PremiumCost = 10;

        [SerializeField] TextMeshProUGUI _txtTitle;
        [SerializeField] TextMeshProUGUI _txtChapter;
        [SerializeField] TextMeshProUGUI _txtPremiumReward;
        [SerializeField] GameObject _frameNeed;
        [SerializeField] TextMeshProUGUI _txtNeedTitle;
        [SerializeField] Button _btnPremiumPurchase;
        [SerializeField] TextMeshProUGUI _txtPremiumPurchase;

        [SerializeField] Image _imgBannerPremium;
        [SerializeField] TextMeshProUGUI _txtBuyComp;

        /// <summary>
        /// Save data for the character being shown; the purchase button ignores clicks while this
        /// is null.
        /// </summary>
        public ReactiveProperty<UserCharaDataRow> CharacterData = new ReactiveProperty<UserCharaDataRow>();
        /// <summary>
        /// Master row of the premium still: its ID goes to the purchase API, and its Chapter picks
        /// the banner and the story to replay.
        /// </summary>
        public ReactiveProperty<CharaStillsRow> CharaStillData = new ReactiveProperty<CharaStillsRow>();


        /// <summary>
        /// True when the gem total covers the cost. For example, with PremiumCost 10, a total of 10
        /// or more buys the story, and a total of 9 opens the credit flow instead.
        /// </summary>
        private bool CanPurchasePremium { get { return PremiumCost <= Database.Instance.SaveData.BaseData.DiaTotal; } }

        protected override void Start()
        {
            base.Start();

            _txtTitle.SetTextKey("PurchasePremium");
            _txtPremiumReward.SetTextKey("PremiumReward");
            _txtNeedTitle.SetTextKey("CreditTitleText");
            _txtPremiumPurchase.SetTextKey("Yes");
            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = TMP_Extentions.ReturnTextKey("No");

            AnalyticsManager.ContentScreen("プレミアム購入", "DevilPremiumDetail");

            OnCloseComplete += () =>
            {
                // After the close completes, the object is destroyed 0.1 seconds later rather than
                // kept for reuse.
                Destroy(this.gameObject, 0.1f);
            };


            CharaStillData.Subscribe(stillData =>
            {
                _txtChapter.SetTextKeyFormat("PremiumDetail", stillData.Chapter.ToString());

                var spell = Characters.FindMaster(stillData.CharaID).Spell;
                // The banner sprite name joins the character's spell and the chapter, so spell
                // "abc" with chapter 3 gives "abc_3".
                var spriteName = spell + "_" + stillData.Chapter;

                _imgBannerPremium.LoadingSprite("premium", spriteName);

                // Nested so that the purchased check uses the current still's ID; it runs again
                // whenever CharacterData is set.
                CharacterData.Subscribe(characterData =>
                {
                    // Once the still is released, the cost frame and buy button are hidden, the
                    // purchased label is shown and the close button is relabelled.
                    if (characterData.IsPremiumReleased(stillData.ID))
                    {
                        _frameNeed.gameObject.SetActive(false);
                        _txtBuyComp.SetTextKey("Purchased");
                        _txtBuyComp.gameObject.SetActive(true);
                        _btnPremiumPurchase.gameObject.SetActive(false);
                        _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = TMP_Extentions.ReturnTextKey("Close");
                    }
                });
            });



            // Where drops clicks while no character data is set, and Select passes that data on
            // for analytics and for building the replay.
            _btnPremiumPurchase
                .OnClickAsObservable()
                .Where(_ => CharacterData.Value != null)
                .Select(_ => CharacterData.Value)
                .Subscribe(data =>
                {

                    AnalyticsManager.SelectContent("ボタン", "プレミアム購入");
                    SoundManager.PlaySE("OK");
                    // Captured at click time so the later completion callback uses the still that
                    // was shown when the button was pressed.
                    var premiumStill = CharaStillData.Value;

                    // かけらが足りている場合
                    if (CanPurchasePremium)
                    {
                        // AuthAsObservable is flattened into the purchase call with SelectMany.
                        // The follow-up steps hang on DoOnCompleted, so they run only if the
                        // stream completes and not if it errors.
                        ApiManager
                            .AuthAsObservable
                            .SelectMany(api =>
                                api.Item.BuyPremiumStoryAsObservable(premiumStill.ID)
                                )
                            .DoOnCompleted(() => {
                                
                                // Character data is refreshed before closing, so screens that read
                                // it afterwards include the purchase.
                                Characters.UpdateCurrentData();
                                AnalyticsManager.PurchasePremiumStory(Characters.FindMaster(data.CharacterID).Name, premiumStill.Chapter);
                                Close();

                                // プレミアム再生確認ダイアログ
                                if(FindObjectOfType<UtageHellTalk>() == null)
                                {
                                    // With no UtageHellTalk present, a CharaAlbum in the scene
                                    // decides the flow; without one, the player is treated as
                                    // being on the home screen.
                                    var album = FindObjectOfType<CharaAlbum>();
                                    var isCurrentHome = album == null;

                                    var title = TMP_Extentions.ReturnTextKey("PurchasePremium");
                                    var detail = "<size=46>" + TMP_Extentions.ReturnTextKey("PremiumReleaseTxt");
                                    // Both key texts are wrapped in one size tag, and the second
                                    // part differs between the home screen and other screens.
                                    detail += (isCurrentHome ? TMP_Extentions.ReturnTextKey("PremiumReleaseTxtHome") : TMP_Extentions.ReturnTextKey("PremiumReleaseTxtOther")) + "</size>";

                                    if (album != null)
                                    {
                                        // Force-notifies the album's character property so its
                                        // subscribers run again with the same row after the
                                        // purchase.
                                        album.CharactersRow.CurrentForceNotify();
                                    }

                                    // From home the dialog is just OK; elsewhere it offers Yes/No.
                                    Dialog.Open(isCurrentHome ? DialogStyle.OK : DialogStyle.YesNo,
                                        title,
                                    dialog =>
                                    {
                                        // On the home screen, pressing the button does nothing
                                        // further here; only outside home does it start the
                                        // replay.
                                        dialog.DetailText = detail;
                                        dialog
                                            .YesButtonOnClickAsObservable()
                                            .Subscribe(__ =>
                                            {
                                                if (!isCurrentHome)
                                                {
                                                    AnalyticsManager.SelectContent("ボタン", "プレミアム再生");
                                                    //選択したキャラがHomeに来ていない為遷移が必要
                                                    UIManager.MenuUiCanvas.enabled = false;
                                                    // The menu canvas and footer are hidden and the
                                                    // music fades before switching to the story.
                                                    UIManager.Footer.gameObject.SetActive(false);
                                                    SoundManager.FadeOutBGM(0.9f);
                                     
                                                    // Unused assets are unloaded first; only after that
                                                    // completes is the menu switched to the reflection
                                                    // screen and the premium story opened.
                                                    Resources.UnloadUnusedAssets()
                                                        .AsObservable()
                                                        .DoOnCompleted(() =>
                                                        {
                                                            UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.HellTalkReflection);
                                                            // The reflection data is built from the character ID
                                                            // and chapter captured when the button was clicked.
                                                            FindObjectOfType<HomeScene>().HellTalk.OpenReflection(GetReflectionData(data.CharacterID, premiumStill.Chapter));
                                                        })
                                                        .Subscribe();
                                                    return;
                                                }
                                            });
                                    });
                                }
                            }).Subscribe();
                    }
                    else
                    {
                        //決済画面

                        Dialog.OpenAsObservable(Dialog.Style.CreditEmpty).AsUnitObservable().Concat(
                            TweenBaseObject<CreditList>.ShowContentsAsObservable()
                                .Do(list =>
                                {
                                    // Concat subscribes to the credit list only after the shortage
                                    // dialog's observable completes; closing the list restores
                                    // this screen's analytics name.
                                    list.CloseButtonEnable.SetValueAndForceNotify(true);
                                    list.OnCloseComplete += () => AnalyticsManager.ContentScreen("プレミアム購入", "DevilPremiumDetail");
                                })
                                .AsUnitObservable())
                                .Subscribe();
                    }
                });
        }


        private UtageHellTalk.ReflectionData GetReflectionData(int charaId, int chapter)
        {
            // Starts at episode 10 (the premium part), marked as premium.
            return new UtageHellTalk.ReflectionData(charaId, chapter, 1, false) { StartEP = 10, IsPremium = true };
        }
    }
}
