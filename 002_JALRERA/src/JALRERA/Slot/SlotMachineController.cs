/*
 * Runs the machine's automatic state transitions, where each force-notified state starts the next
 * one. Initialize waits 2 seconds, draws an enemy, then passes through Initialized to Wait.
 * StartWait clears the patterns, runs the lottery and raises Start on the next frame. Start
 * rotates and moves to Rolling, and AllStoped stops the settings and returns to Wait after 0.5
 * seconds.
 */
using System.Collections.Generic;
using PrimeFramework;
using JALRERA.Games;
using UniRx;
using UnityEngine;
namespace JALRERA.Slot
{
	public class SlotMachineController : MonoBehaviour
	{
		/// <summary>
		/// Starts at Standby, and nothing here moves it on until another component sets a state.
		/// </summary>
		public ReactiveProperty<MachineState> MachineStateProperty = new ReactiveProperty<MachineState>(MachineState.Standby);
		public ReactiveProperty<Settings> SettingProperty = new ReactiveProperty<Settings>(new Settings(Grade.Beginner, Rate._100));
		/// <summary>
		/// Filled by SlotMachine when reels take a stop, and cleared on each StartWait.
		/// </summary>
		public List<Pattern> StoppedPatterns = new List<Pattern>(3);

		public Settings Settings { get { return SettingProperty.Value; } }
		public MachineState State { get { return MachineStateProperty.Value; } }

		private void Start()
		{
			MachineStateProperty
				.Subscribe(state => {
					switch (state)
					{
						case MachineState.Initialize:
							Observable
								.Timer(System.TimeSpan.FromSeconds(2.0f))
								.DoOnCompleted(() => {
									Settings.LotteryEnemy();
									MachineStateProperty.SetValueAndForceNotify(MachineState.Initialized);
								})
								.Subscribe();
							break;
						case MachineState.Initialized:
							MachineStateProperty.SetValueAndForceNotify(MachineState.Wait);
							break;

						case MachineState.StartWait:
							StoppedPatterns.Clear();
							Settings.Lottery();
							// Start is raised on the next Update frame, not inside the StartWait
							// notification.
							Observable
								.TimerFrame(1, FrameCountType.Update)
								.DoOnCompleted(() => {
									MachineStateProperty.SetValueAndForceNotify(MachineState.Start);
								})
								.Subscribe();
							break;

						case MachineState.Start:
							Settings.Rotation();
							MachineStateProperty.SetValueAndForceNotify(MachineState.Rolling);
							break;

						case MachineState.AllStoped:
							Settings.Stop();
							Observable
								.Timer(System.TimeSpan.FromSeconds(0.5f))
								.DoOnCompleted(() => {
									MachineStateProperty.SetValueAndForceNotify(MachineState.Wait);
								})
								.Subscribe();
							break;
					}
				});
		}
	}
}
