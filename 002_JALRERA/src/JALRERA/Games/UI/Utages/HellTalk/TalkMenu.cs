/*
 * Drives the hell-talk menu: each button click is turned into a Menu value and published through
 * SelectedMenuProperty. Spirits and Presents first open a list panel and publish only after a
 * usable entry is picked and its Utage parameter is set; other buttons publish at once. A premium
 * banner, active only in a premium chapter, opens a detail panel. Once the premium still is
 * released, it sets chapter-based return parameters and publishes PurchasePremium.
 * SetValueAndForceNotify is used throughout, so choosing the same menu twice still notifies
 * listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utage;
using UniRx;
using UniRx.Triggers;
using JALRERA.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.Games.UI.Utages.HellTalk
{
    public class TalkMenu : MonoBehaviour
    {
        /// <summary>
        /// Menu entries, in button order. Names match UtageHellTalk.GameState members, which the
        /// talk parses from the selected menu.
        /// </summary>
        public enum Menu
        {
            Questions,
            Talkings,
            Spirits,
            Presents,
            PurchasePremium,
        }

        /// <summary>
        /// Analytics labels, looked up by the clicked menu on every button press.
        /// </summary>
        private readonly Dictionary<Menu, string> ANALYTICSCONTENTS = new Dictionary<Menu, string>
        {
            { Menu.Questions, "悪魔から質問" },
            { Menu.Talkings, "悪魔に質問" },
            { Menu.Spirits, "スピリト" },
            { Menu.Presents, "プレゼント" },
        };

        [Header("Utage")]
        [SerializeField]
        private AdvEngine _engine = default;

        /// <summary>
        /// Uses the serialized engine, or finds one in the scene the first time it is needed and
        /// caches it.
        /// </summary>
        AdvEngine Engine => _engine ?? ( _engine = FindObjectOfType<AdvEngine>() );

        [Header("Menu Contents")]
        [SerializeField]
        private List<Button> _menuButtons = default;

        [SerializeField]
        private Image _imageCharaIcon = default;

        [Header("Premium Contents")]
        [SerializeField]
        private GameObject _framePremiumBanner = default;

        [SerializeField]
        private Image _imgPremiumBanner = default;

        [SerializeField]
        private Button _btnPremiumBanner = default;

        [SerializeField]
        private TextMeshProUGUI _txtPremiumDescription = default;

        /// <summary>
        /// Listeners receive the chosen menu only after its preconditions have passed.
        /// </summary>
        public ReactiveProperty<Menu> SelectedMenuProperty = new ReactiveProperty<Menu>();

        private void Start()
        {
            var currentData = Characters.CurrentData();

            _imageCharaIcon.LoadingSprite( "characters", Characters.CurrentRow().Spell );

            // Each button's list index is cast to Menu, so button order must match the enum order.
            _menuButtons.ToObservable().SelectMany( button => button.OnClickAsObservable()
                .Select( _ => (Menu)_menuButtons.IndexOf( button ) )
                .Do( menu =>
                {
                    SoundManager.PlaySE( "OK" );
                    AnalyticsManager.SelectContent( "ボタン", ANALYTICSCONTENTS[menu] );
                    switch ( menu )
                    {
                        case Menu.Spirits:
                            // Each Spirits click adds a new subscription to the order list.
                            // AddTo(this) ends it with this component.
                            HellOrderList.ShowContentsAsObservable().SelectMany( list => list.SelectedOrderProperty )
                                .Where( ordersRow => ordersRow != null )
                                .Subscribe( ordersRow =>
                                {
                                    // Only a successful Purchase passes the order to the scenario
                                    // as "OrderID" and notifies listeners. A failed purchase opens
                                    // the out-of-money dialog instead.
                                    if ( ordersRow.Purchase() )
                                    {
                                        Engine.Param.TrySetParameter( "OrderID", ordersRow.ID );
                                        SelectedMenuProperty.SetValueAndForceNotify( menu );
                                    }
                                    else
                                    {
                                        Dialog.OpenAsObservable( Dialog.Style.MoneyEmpty_Hell ).Subscribe();
                                    }
                                } ).AddTo( this );
                            break;

                        case Menu.Presents:
                            // Presents and avatars both reach the scenario as "PresentID". An item
                            // is marked with PreUse only after CanUse passes.
                            HellPresentList.ShowContentsAsObservable().Subscribe( list =>
                            {
                                list.SelectedPresentProperty.Where( value => value != null )
                                    .Subscribe( presentsRow =>
                                    {
                                        if ( Items.FindSaveData( presentsRow.ID ).CanUse() )
                                        {
                                            Engine.Param.TrySetParameter( "PresentID", presentsRow.ID );
                                            Items.FindSaveData( presentsRow.ID ).PreUse();
                                            SelectedMenuProperty.SetValueAndForceNotify( menu );
                                        }
                                        else
                                        {
                                            Dialog.Open
                                            (
                                                style: DialogStyle.OK,
                                                title: "プレゼントできませんでした...",
                                                dialog: null
                                            );
                                        }
                                    } );

                                list.SelectedAvatarProperty.Where( value => value != null )
                                    .Subscribe( avatarsRow =>
                                    {
                                        if ( Items.FindSaveData( avatarsRow.ID ).CanUse() )
                                        {
                                            Engine.Param.TrySetParameter( "PresentID", avatarsRow.ID );
                                            Items.FindSaveData( avatarsRow.ID ).PreUse();
                                            SelectedMenuProperty.SetValueAndForceNotify( menu );
                                        }
                                        else
                                        {
                                            Dialog.Open
                                            (
                                                style: DialogStyle.OK,
                                                title: "プレゼントできませんでした...",
                                                dialog: null
                                            );
                                        }
                                    } );
                            } );
                            break;

                        default:
                            SelectedMenuProperty.SetValueAndForceNotify( menu );
                            break;
                    }
                } ) )
            .Subscribe();

            // The banner frame is shown only in a premium chapter.
            _framePremiumBanner.SetActive( currentData.IsCurrentPremiumChapter() );

            if ( currentData.IsCurrentPremiumChapter() )
            {
                _imgPremiumBanner.LoadingSprite( "sprites/characters/banners/premium", currentData.CharacterID );
            }

            // If the premium still for the current character and chapter is already released, the
            // buy button is replaced by the description text.
            if ( currentData.IsPremiumReleased( CharaStills.GetPremiumStillID( currentData.CharacterID, currentData.ScenarioLevelsRow().Chapter ) ) )
            {
                _txtPremiumDescription.gameObject.SetActive( true );
                _btnPremiumBanner.gameObject.SetActive( false );
            }

            // Flow: a click, accepted only in a premium chapter, shows the detail panel and passes
            // it the current data. The chain then waits for the panel's close animation to start
            // and continues only if the still is now released.
            _btnPremiumBanner.OnClickAsObservable().Where( _ => currentData.IsCurrentPremiumChapter() )
                .SelectMany( _ => CharaPremiumDetail.ShowContentsAsObservable().Do( detail => detail.CharacterData.SetValueAndForceNotify( currentData ) )
                .SelectMany( detail => detail.OnCloseObservable ) )
                    .Where( tweenState => tweenState == TweenAnimationState.Start && currentData.IsPremiumReleased( CharaStills.GetPremiumStillID( currentData.CharacterID, currentData.ScenarioLevelsRow().Chapter ) ) )
                    .Subscribe( tweenState =>
                    {
                        _txtPremiumDescription.gameObject.SetActive( true );
                        _btnPremiumBanner.gameObject.SetActive( false );

                        // Chapter 4 sets 2000 and 150, and chapter 5 sets 4000 and 500. Other
                        // chapters set neither parameter before PurchasePremium is published.
                        switch ( currentData.ScenarioLevelsRow().Chapter )
                        {
                            case 4:
                                Engine.Param.TrySetParameter( "ReturnPoint", 2000 );
                                Engine.Param.TrySetParameter( "ReturnLove", 150 );
                                break;

                            case 5:
                                Engine.Param.TrySetParameter( "ReturnPoint", 4000 );
                                Engine.Param.TrySetParameter( "ReturnLove", 500 );
                                break;
                        }
                        SelectedMenuProperty.SetValueAndForceNotify( Menu.PurchasePremium );
                    } );
        }

        public void Close()
        {
            gameObject.SetActive( false );
        }

        public void Open()
        {
            // Resets every button's scale before showing the menu, so it always reopens at normal
            // size.
            _menuButtons.ForEach( button => button.transform.localScale = Vector3.one );
            gameObject.SetActive( true );
        }

        public void SetInteractable( bool interactable )
        {
            _menuButtons.ForEach( button => button.interactable = interactable );
        }

    }
}
