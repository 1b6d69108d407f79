/*
 * Drives the fever-time button, its timer meter and the background music. Pressing the button
 * opens the item detail dialog for the SmallDevilChance item. When the dialog's use-item stream
 * completes, fever is switched on in SdSpawnerModule. Each IsFeverTime change then disables or
 * enables the button, swaps the BGM and sets the meter to full or empty, while FeverTimer values
 * fill it in between.
 */
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using PrimeFramework.DI;
using PrimeFramework.Event;
using JALRERA.Manager;
using JALRERA.Games;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Scripts.TapGame.Event
{
    public class FeverTimeUi : MonoBehaviour, ISubcriber
    {
        [SerializeField]
        private Button _button;
        
        [SerializeField]
        private Image _imgSmallDevil;
        
        [SerializeField]
        private Image _imgTimeMater;

        // Start is called before the first frame update
        private void Start()
        {
            // The meter stays empty until the module is resolved and reports a state.
            _imgTimeMater.fillAmount = 0;

            // Loads the icon from the "characters" sprite set, using the name for the current
            // character.
            _imgSmallDevil.LoadingSprite("characters", Characters.CurrentRow().SmallDevilName());

            Container.Bind<TapGameManager, SdSpawnerModule>(this)
                .Do(module =>
                {
                    // The click handler is attached only after the module resolves, so earlier
                    // clicks have no listener here.
                    _button.OnClickAsObservable()
                        .Subscribe(unit =>
                        {
                            SoundManager.PlaySE("OK");
                            
                            ItemDetail.ShowContentsAsObservable()
                                .SelectMany(itemDetail =>
                                {
                                    // ForceNotify makes the dialog react even when the same item
                                    // row was set before.
                                    itemDetail.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.SmallDevilChance));
                                    return itemDetail.OnUseItemObservable;
                                })
                                .DoOnCompleted(() =>
                                {
                                    // Fever starts only when OnUseItemObservable completes, not on
                                    // each value it emits.
                                    module.IsFeverTime.Value = true;
                                    _imgTimeMater.fillAmount = 1;
                                })
                                .Subscribe();
                        })
                        .AddTo(this);
                    
                    module.IsFeverTime.AsObservable()
                        .Subscribe(isFever =>
                        {
                            // Example: fever on gives fill 1, a disabled button and the
                            // "LittleDevilChance" track; fever off gives 0, an enabled button and
                            // "Field".
                            _imgTimeMater.fillAmount = isFever ? 1:0;
                            _button.interactable = !isFever;
                            SoundManager.PlayBGM(isFever ? "LittleDevilChance" : "Field");
                        })
                        .AddTo(this);
                    
                    module.FeverTimer.Subscribe(amount =>
                    {
                        // The timer value is used as the fill directly; Unity clamps fillAmount to
                        // the range 0 to 1.
                        _imgTimeMater.fillAmount = amount;
                    });
                })
                .Subscribe();
        }
    }
}
