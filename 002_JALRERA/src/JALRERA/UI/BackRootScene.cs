/*
 * Returns to the Home scene when the attached button is clicked, playing the Cancel sound and Home
 * music. If Home is not loaded, it loads Home with animation, then unloads the scene that was
 * current, records Home as current and shows the footer. If Home is already loaded, it only
 * unloads the top scene and shows the footer.
 */
using JALRERA.Manager;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.UI
{
    [RequireComponent(typeof(Button))]
    public class BackRootScene : ContentChildren<BackRootScene>
    {
        private Button _button;

        protected override void Awake()
        {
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

					// Captured before the Home load begins, so the unload targets the scene that
					// was current at the time of the click.
					var sceneName = UIManager.CurrentSceneName;
                    if (!UIManager.IsLoadedScene("Home"))
                    {
                        // Concat starts the unload only after the Home load completes, so the old
                        // scene stays visible until Home is ready.
                        UIManager
                            .LoadSceneAnimateAsObservable("Home")
                            .Concat(UIManager.UnloadSceneAnimateAsObservable(sceneName))
                            .DoOnCompleted(() => UIManager.CurrentSceneName = "Home")
                            .DoOnCompleted(() => UIManager.Footer.gameObject.SetActive(true))
                            .Subscribe(unitRx =>
                            {

                            });
                    }
                    else
                    {
                        UIManager
                            .UnloadSceneAnimateAsObservable()
                            .DoOnCompleted(() => UIManager.Footer.gameObject.SetActive(true))
                            .Subscribe(unitRx =>
                            {                                
                            });
                    }
                });
        }
    }

}
