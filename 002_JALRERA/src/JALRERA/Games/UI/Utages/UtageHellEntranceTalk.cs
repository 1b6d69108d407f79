/*
 * Runs a scripted entrance scene whose entry button spends a ticket to continue the scenario.
 * OnOpen picks the Default or Tutorial message. When the scenario reports the Default code, the
 * button slides into view. A click checks the ticket count: with tickets, the ticket's item detail
 * opens, and using it hides the button and opens the Entry message. Without tickets, a confirm
 * dialog leads to a recovery item, and using it repeats the click. Button tweens report completion
 * through a subject that the iTween callback completes.
 */
using System;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Object = UnityEngine.Object;

namespace JALRERA.Games.UI.Utages {
	public class UtageHellEntranceTalk : UtageSceneBase {
		[SerializeField]
		private Button _btnEntry;
		[SerializeField]
		private TextMeshProUGUI _txtEntry;
		private Subject<Unit> _animationEntryButtonSubject;
		private AdvCommandSendMessageByName _command;
		private readonly Vector3 AnimationHidePos = new Vector3(0f, -1000f, 0f);
		private readonly Vector3 AnimationShowPos = new Vector3(0f, -300f, 0f);
		private readonly Vector3 AnimationTutorialPos = new Vector3(0f, -100f, 0f);
		private void Start() {
			_txtEntry.SetTextKey("Entry");
			_btnEntry.gameObject.SetActive(false);
			// The Where drops clicks while the button is inactive. SelectMany starts a fresh chain
			// for every accepted click, so several clicks can open several detail panels.
			_btnEntry.OnClickAsObservable().Where(_ => _btnEntry.gameObject.activeSelf).SelectMany(_ => {
				SoundManager.PlaySE("OK", 0f);
				// The ticket count is read at click time, so re-invoking the click after a
				// recovery takes the other branch once tickets are above zero.
				return (Database.Instance.SaveData.BaseData.CharacterTicket > 0) ? TweenBaseObject<ItemDetail>.ShowContentsAsObservable(null).SelectMany(itemDetail => {
					itemDetail.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.CabaretClubTicket));
					return itemDetail.OnUseItemObservable.DoOnCompleted(() => {
						UIManager.Footer.gameObject.SetActive(false);
						// Setting interactable to false here is what the tutorial watcher in
						// PlayTutorial reads as the ticket having been used.
						_btnEntry.interactable = false;
						AnimationEntryButtonAsObservable(false).DoOnCompleted(() => {
							OpenMessage(MessageCodes.Entry);
							Engine.UiManager.IsInputTrigCustom = true;
						}).Subscribe();
					});
				}) : Dialog.OpenAsObservable(Dialog.Style.Confirm).SelectMany(dialog => {
					dialog.TitleText = "MissingTicket".ReturnTextKey();
					return dialog.YesButtonOnClickAsObservable(string.Empty).SelectMany(__ => TweenBaseObject<ItemDetail>.ShowContentsAsObservable(null).SelectMany(itemDetail => {
						itemDetail.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.TicketRecovery));
						return itemDetail.OnUseItemObservable.DoOnCompleted(() => {
							Dialog.OpenAsObservable(DialogStyle.OK, "HellTicketRecovery".ReturnTextKey()).Subscribe();
							// Re-running the click handler sends the player back through the
							// ticket check instead of continuing directly.
							_btnEntry.onClick.Invoke();
						});
					}));
				});
			}).Subscribe();
		}
		public void OpenScene() {
			OpenSceneName("HellEntrance");
			Engine.Param.SetParameter<string>("PlayerName", Database.Instance.SaveData.BaseData.Name);
			Engine.Param.TrySetParameter("DevilName", Characters.CurrentRow().Spell);
		}
		private void OpenMessage(MessageCodes messageCode) {
			OpenMessage(messageCode.ToString("G"));
		}
		protected override void OnOpen() {
			base.OnOpen();
			// When the tutorial is incomplete, the button sits at the tutorial position and keeps
			// its current interactable state; only the completed path starts it hidden and enables
			// it.
			if (TutorialManager.IsCompleted) {
				OpenMessage(MessageCodes.Default);
				_btnEntry.transform.localPosition = AnimationHidePos;
				_btnEntry.interactable = true;
			}else {
				OpenMessage(MessageCodes.Tutorial);
				UIManager.Footer.SetEnable(false);
				_btnEntry.transform.localPosition = AnimationTutorialPos;
			}
		}
		protected override void OnBeginClose() {
			base.OnBeginClose();
			_btnEntry.transform.localPosition = AnimationHidePos;
		}
		protected override void OnEndScenario(AdvScenarioPlayer player) {
			base.OnEndScenario(player);
			// SetValueAndForceNotify notifies subscribers even if the menu index already equals
			// HellTalk.
			UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.HellTalk);
		}
		protected override void WaitMessageCode(AdvCommandSendMessageByName command) {
			// An empty code falls back to the Default message. Reaching Default again then reveals
			// and animates the button.
			if (string.IsNullOrEmpty(MessageCode)) {
				OpenMessage(MessageCodes.Default);
			}else if (MessageCode == MessageCodes.Default.ToString("G")) {
				_btnEntry.gameObject.SetActive(true);
				AnimationEntryButtonAsObservable(true).Subscribe();
			}
		}
		private IObservable<Unit> AnimationEntryButtonAsObservable(bool isShown) {
			// Disposing the old subject stops its earlier subscribers from receiving completion
			// from the new tween.
			if(_animationEntryButtonSubject != null) {
				_animationEntryButtonSubject.Dispose();
				_animationEntryButtonSubject = null;
			}
			_animationEntryButtonSubject = new Subject<Unit>();
			_animationEntryButtonSubject.OnNext(Unit.Default);
			return Observable.Create<Unit>(observer => {
				// The tween starts from the opposite end, so showing moves from -1000 up to -300
				// after a 0.25 s delay over 0.5 s.
				_btnEntry.transform.localPosition = (isShown ? AnimationHidePos : AnimationShowPos);
				// iTween calls the oncomplete method by its string name on this object, so
				// renaming OnAnimationEntryButtonComplete breaks completion.
				iTween.MoveTo(_btnEntry.gameObject, iTween.Hash("position", isShown ? AnimationShowPos : AnimationHidePos,
					"easetype", iTween.EaseType.easeOutBack,
					"delay", 0.25f,
					"time", 0.5f,
					"islocal", true,
					"oncomplete", "OnAnimationEntryButtonComplete",
					"oncompletetarget", gameObject,
					"oncompleteparams", isShown ));
				return _animationEntryButtonSubject.Subscribe(observer);
			});
		}
		/// <summary>
		/// Deactivating only after a hide tween keeps the button visible while it slides away.
		/// Completing the subject ends the observable returned to the caller.
		/// </summary>
		private void OnAnimationEntryButtonComplete(bool isShown) {
			if (!isShown) {
				_btnEntry.gameObject.SetActive(false);
			}
			if(_animationEntryButtonSubject != null) {
				_animationEntryButtonSubject.OnCompleted();
			}
		}
		private void PlayTutorial(AdvCommandSendMessageByName command) {
			IsCommandWaiting = command.IsWait = true;
			// Arg3 names the tutorial step; any other value leaves the command waiting.
			string step = command.ParseCellOptional<string>(AdvColumnName.Arg3, string.Empty);
			if (step == "Push_Gate") {
				_btnEntry.gameObject.SetActive(true);
				Button btnEntry = GameObject.Find("btnEntry").GetComponent<Button>();
				TutorialDisposable.Add(UIManager.PickupUI(btnEntry, false, true, true).OnClickAsObservable().Subscribe(_ => {
					UIManager.ResetPickupUI();
					// Polls each frame for an ItemDetail, skipping the first value. When the
					// detail opens, the highlight is cleared. When it closes with the button
					// disabled, the command is released. When it closes with the button still
					// enabled, the click is repeated.
					TutorialDisposable.Add(this.UpdateAsObservable().Select(__ => Object.FindObjectOfType<ItemDetail>()).DistinctUntilChanged().Skip(1).Subscribe(detail => {
						if (null != detail) {
							UIManager.ResetPickupUI();
						} else if (!_btnEntry.interactable) {
							IsCommandWaiting = command.IsWait = false;
							if (TutorialManager.CurrentIndex == TutorialManager.Index.HellGate) {
								TutorialManager.CurrentIndex = TutorialManager.Index.Hell;
							}
						} else {
							btnEntry.GetComponent<Button>().onClick.Invoke();
						}
					}
					));
				}));
				return;
			}
			if (step == "Present") {
				IsCommandWaiting = command.IsWait = false;
				// The Present step grants three tickets and lets the scenario continue.
				Database.Instance.SaveData.BaseData.CharacterTicket = 3;
			}
		}
		/// <summary>
		/// Enum names double as scenario message strings through ToString("G"), so renaming a
		/// member changes the message it opens.
		/// </summary>
		private enum MessageCodes {
			Default = 0,
			Entry = 1,
			Tutorial = 2
		}
	}
}
