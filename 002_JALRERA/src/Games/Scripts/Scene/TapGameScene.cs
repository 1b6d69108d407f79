/*
 * Sets up the tap game scene on start: field music, a hidden footer, and the spawner, move-area
 * and actor modules reached through the container. Before the tutorial is done, spawning starts
 * off, and every CanSpawn change switches the move area's position, the main camera's depth, both
 * raycasters and the effect camera together. Once the tutorial is done, spawning and moving are
 * switched on and fever time off.
 */
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using JALRERA.Manager;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace Games.Scripts.Scene
{
	public class TapGameScene : JALRERA.UI.BaseScene
	{
		[SerializeField] private Camera _effectCamera;
		[SerializeField] private global::Games.Scripts.TapGame.Event.BackUi _backUi;

		protected override void OnStart()
		{
            base.OnStart();

			SoundManager.PlayBGM("Field");
			UIManager.Footer.gameObject.SetActive(false);


			if (!TutorialManager.IsCompleted)
			{
				Container
						.Bind<TapGameManager, SdSpawnerModule>(this)
						.Subscribe(
								m =>
								{
									// This is set before the subscription below, which gets the
									// current value when it subscribes. Its first run therefore
									// blocks input: the move area goes to (0, 0, 10000), the
									// camera depth to -1, and the raycasters and effect camera are
									// turned off.
									m.CanSpawn.SetValueAndForceNotify(false);

									m.CanSpawn
									 .Subscribe(
											 canSpawn =>
											 {
												 Container
														 .Bind<TapGameManager, MoveAreaModule>(this)
														 .Subscribe(_m => _m.transform.localPosition = (canSpawn ? Vector3.zero : Vector3.forward * 10000f));

												 //ゲージの部分にまず触れさせてはいけない
												 _mainCamera.depth = canSpawn ? 1 : -1;
												 _mainCamera.GetComponent<UnityEngine.EventSystems.Physics2DRaycaster>().enabled = canSpawn;
												 _mainCanvas.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = canSpawn;
												 _effectCamera.enabled = canSpawn;
											 }
									 );
								}
						);
			}
			else
			{
				Container
						.Bind<TapGameManager, SdSpawnerModule>(this)
						.Subscribe(m => m.CanSpawn.SetValueAndForceNotify(true));

				Container
						.Bind<TapGameManager, SdSpawnerModule>(this)
						.Subscribe(m => m.IsFeverTime.SetValueAndForceNotify(false));
				Container
						.Bind<TapGameManager, ActorFactoryModule>(this)
						.Subscribe(m => m.CanMoving.SetValueAndForceNotify(true));
			}
		}
	}
}
