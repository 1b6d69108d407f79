/*
 * Plays the fever-time character animation in response to SdSpawnerModule's IsFeverTime flag.
 * _currentState remembers the last state acted on, so only a change from fever to non-fever plays
 * the exit animation, and repeated false values do nothing. Each true value shows the character
 * and the dark background, then fires the Set and In triggers with the current character's ID.
 */
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using PrimeFramework.DI;
using PrimeFramework.Event;
using JALRERA.Games;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Scripts.TapGame.Event
{
    public class FeverAnime : MonoBehaviour, ISubcriber
    {
        /// <summary>
        /// 出現させるオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _objectChara;
        
        /// <summary>
        /// 切り替えのアニメーター
        /// </summary>
        [SerializeField]
        private Animator _animatorChara;

        /// <summary>
        /// 黒背景
        /// </summary>
        [SerializeField]
        private Image _imgDarkNight;

        /// <summary>
        /// 現在の状態
        /// </summary>
        private bool _currentState;
        
        // Start is called before the first frame update
        private void Start()
        {
            Container.Bind<TapGameManager, SdSpawnerModule>(this)
                .SelectMany(module => module.IsFeverTime.AsObservable())
                .Subscribe(isFever=>
                {
                    // 前フレームがFeverで、且つisFeverがfalseなら異なるアニメーション
                    if (_currentState && !isFever)
                    {
                        // _objectCharaをfalseにしてはいるが、
                        // アクティブだとケルベロスが暗くならずに移動するので、
                        // 遅延させてfalseにする
                        Observable
                            .Timer(System.TimeSpan.FromSeconds(0.5f))
                            .DoOnCompleted(() =>
                            {
                                // The object is hidden about 0.5 seconds after the Out trigger
                                // fires, not at the same moment.
                                _objectChara.SetActive(false);
                            })
                            .Subscribe();
                        
                        _currentState = false;
                        // DevilIndex is set before each trigger so the animator sees the current
                        // character's ID when the transition starts.
                        _animatorChara.SetInteger("DevilIndex", Characters.CurrentRow().ID);
                        _animatorChara.SetTrigger("Out");
                        _imgDarkNight.enabled = false;
                    }
                    else if (isFever)
                    {
                        // A true value while already in fever also lands here, firing Set and In
                        // again.
                        _objectChara.SetActive(true);

                        _currentState = true;
                        
                        _imgDarkNight.enabled = true;
                        
                        _animatorChara.SetInteger("DevilIndex", Characters.CurrentRow().ID);
                        _animatorChara.SetTrigger("Set");
                        _animatorChara.SetTrigger("In");
                    }
                });
        }
    }
}
