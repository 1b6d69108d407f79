/*
 * Places a treasure box at a random center point and opens it when the pointer enters it: the box
 * reports a treasure point to PointModule and is removed two seconds later. Before opening,
 * ActorFactoryModule.CanMoving is set to false, freezing the walking actors. A red box asks in a
 * Yes/No dialog whether to watch a reward movie, and a rewarded view fetches and shows a
 * SmallDevilChance present. Other boxes open at once with an interstitial ad, and every path sets
 * movement back to true.
 */
using System;
using System.Linq;
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Utilities.Texture;
using JALRERA;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Games.Scripts.TapGame.Actor
{
    public class TreasureActor : MonoBehaviour, ISubcriber, IPointerEnterHandler
    {
        
        /// <summary>
        /// Offset from a color's sprite index to the sprite shown once opened: color 0 uses sprites
        /// 0 and 1, and color 2 uses sprites 2 and 3.
        /// </summary>
        private const int CloseTreasureSpriteOffset = 1;

        [SerializeField] private string _textureSpriteName = default;
        [SerializeField] private SpriteRenderer _renderer = default;
        
        /// <summary>
        /// Sprite index of the unopened box; 0 is the red box.
        /// </summary>
        private int _colorType;

        private readonly MultipleSpriter _multipleSpriter = new MultipleSpriter();

        public bool IsOpen { get; private set; }

        public bool IsRed => _colorType == 0;

        /// <summary>
        /// With the default of -1 the color is random: Random.Range(0, 5) yields 0 to 4, so one box
        /// in five is red (0) and the rest use 2. Any other argument is used directly as the sprite
        /// index.
        /// </summary>
        public void Initilaize(int colorType = -1)
        {
            if (colorType == -1)
            {
                _colorType = UnityEngine.Random.Range(0, 5) == 0 ? 0 : 2;
            }
            else
            {
                _colorType = colorType;
            }

            ChangeRandomTreasureBox();

            // Placed at a random point in the center area, or at the origin if the MoveAreaModule
            // bind delivers no module.
            transform.position = RandomPosition();
        }

        private void Open()
        {
            // Set first so that later pointer entries are ignored.
            IsOpen = true;
            ChangeCloseTreasureBox();
            SoundManager.PlaySE("Slot_MagicCircleLamp", 0f);
            Container.Bind<TapGameManager, PointModule>(this).Do(module =>
            {
                // Reports the opening to PointModule with a value of 0.
                module.AddTreasurePointEventer.Observer().OnNext(0);
            }).Subscribe();
            // The opened sprite stays visible for two seconds before the box is removed.
            Destroy(gameObject, 2f);
        }

        private void DialogChoise()
        {
            Container.Bind<TapGameManager, ActorFactoryModule>(this).Do(module =>
            {
                // Freezes walking actors, which pause their tweens on this value, while the choice
                // is made.
                module.CanMoving.Value = false;
                if (IsRed)
                {
                    Dialog.OpenAsObservable(DialogStyle.YesNo).Subscribe(dialog =>
                    {
                        dialog.TitleText = "RewardGetMovieDevilChance".ReturnTextKey();

                        // Yes opens the box and lets actors move before the movie starts; a
                        // rewarded view freezes them again until the present detail closes.
                        dialog.YesButtonOnClickAsObservable().Subscribe(unit =>
                        {
                            Open();
                            module.CanMoving.Value = true;
                            AdManager.ShowMovieAd(AdNetwork.Lottery, null, isReward =>
                            {
                                if (isReward)
                                {
                                    module.CanMoving.Value = false;

                                    // Waits for authentication, requests the SmallDevilChance
                                    // reward item, then shows it as a single present entry.
                                    ApiManager.AuthAsObservable
                                        .SelectMany(
                                            api => api.Item.GetItemDataAsObservable(_SQ.Scripts.Api.Item.BuyItemData.RewardSmallDevilChance())
                                        )
                                        .Subscribe(_ =>
                                        {
                                            JALRERA.Games.ItemsRow itemRow = JALRERA.Games.Items.FindMaster(ItemID.SmallDevilChance);
                                            PresentBoxDetail.ShowContentsAsObservable()
                                                .SelectMany(
                                                    detail =>
                                                    {
                                                        detail.UserPresent.SetValueAndForceNotify(
                                                            new UserPresentBoxRow(itemRow.ID, 1, 1));
                                                        // Movement returns only when the detail's close
                                                        // stream completes.
                                                        return detail.OnCloseObservable.DoOnCompleted(() => module.CanMoving.Value = true);
                                                    })
                                                .Subscribe();
                                        });
                                }
                            });
                        });

                        // No opens the box without an ad and releases movement.
                        dialog.NoButtonOnClickAsObservable().Subscribe(unit =>
                        {
                            Open();
                            module.CanMoving.Value = true;
                        });
                    });
                }
                else
                {
                    Open();
                    // Other boxes open straight away; movement returns when the interstitial ad's
                    // callback runs.
                    AdManager.ShowIntersAd(AdNetwork.Lottery, "Default", () => {module.CanMoving.Value = true;});
                }
            }).Subscribe();


        }

        private void ChangeRandomTreasureBox()
        {
            var sprites = _multipleSpriter.GetSprite(_textureSpriteName);
            _renderer.sprite = _multipleSpriter.AtIndex(sprites, _colorType);
        }

        /// <summary>
        /// Shows the opened sprite, one index after the unopened one.
        /// </summary>
        private void ChangeCloseTreasureBox()
        {
            var sprites = _multipleSpriter.GetSprite(_textureSpriteName);
            _renderer.sprite = _multipleSpriter.AtIndex(sprites, _colorType + CloseTreasureSpriteOffset);
        }

        private Vector3 RandomPosition()
        {
            var result = new Vector3();
            Container.Bind<TapGameManager, MoveAreaModule>(this).Do(module =>
            {
                result = module.AreaRandomPosition(MoveAreaModule.Direction.Center);
            }).Subscribe();

            return result;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (IsOpen)
            {
                return;
            }

            DialogChoise();
        }
    }
}
