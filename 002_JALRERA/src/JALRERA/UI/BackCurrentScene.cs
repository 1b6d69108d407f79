/*
 * Closes the current scene when the attached button is clicked. It plays the Cancel sound effect
 * and the Home music, runs UIManager's animated unload, and shows the footer again once the unload
 * completes.
 */
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.UI
{
    /// <summary>
    /// RequireComponent ensures GetComponent&lt;Button&gt; in Awake finds a button.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class BackCurrentScene : ContentChildren<BackCurrentScene>
    {
        private Button _button;

        protected override void Awake()
        {
            // Runs the base Awake first so ContentChildren setup happens before the button is
            // cached.
            base.Awake();
            _button = GetComponent<Button>();
        }

        private void Start()
        {
            _button.OnClickAsObservable().Subscribe(
                _ =>
                {
					SoundManager.PlaySE("Cancel");
					SoundManager.PlayBGM ("Home");
                    UIManager
                        .UnloadSceneAnimateAsObservable()
                        .DoOnCompleted(()=>UIManager.Footer.gameObject.SetActive(true))
                        .Subscribe((unitRx =>
                        {                            
                        }));
                });
        }
    }

}
