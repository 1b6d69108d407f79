/*
 * Debug panel that edits save data directly. The open button toggles the panel, and the toggle
 * sets AppSettings.IsDebugBuild and shows or hides the menu. Four input fields write clamped
 * numbers into the save data on every text change. A button calls RecoveryTicket. All wiring
 * happens in Start.
 */
namespace JALRERA.UI
{
	using PrimeFramework.Semantic;
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	using JALRERA.Manager;
	using JALRERA.Utility;

	public class DebugButton : ContentChildren<DebugButton>
	{
		[SerializeField] private Button _btnDebugOpen;
		[SerializeField] private GameObject _panelDebug;
		[SerializeField] private Toggle _toggleDebug;

		[SerializeField] private GameObject _panelMenu;

		[SerializeField] private InputField _inputCredit;

		[SerializeField] private InputField _inputMoney;

		[SerializeField] private InputField _inputGacha;

		[SerializeField] private InputField _inputTicket;

		[SerializeField] private Button _btnFullRecoverTicket;

		[SerializeField] private Button _btnLINELogin;

		[SerializeField] private Button _btnLINEWebLogin;

		[SerializeField] private Button _btnOpenStg;

		private void Start()
		{
			_btnDebugOpen.OnClickAsObservable()
				.Subscribe(x =>
				{
					_panelDebug.SetActive(!_panelDebug.activeSelf);
				});

			// The toggle is set before subscribing. UniRx's toggle observable emits the current
			// value on subscribe, so the menu's visibility matches the flag from the start.
			_toggleDebug.isOn = AppSettings.IsDebugBuild;
			_toggleDebug.OnValueChangedAsObservable()
				.Subscribe(isOn =>
				{
					AppSettings.IsDebugBuild = isOn;
					_panelMenu.SetActive(AppSettings.IsDebugBuild);
				});

			_inputCredit.OnValueChangedAsObservable()
				.Subscribe(text =>
				{
					int value;
					// Each keystroke writes at once: typing "12" stores 1, then 12. Text that
					// fails to parse, such as an empty field or a lone minus sign, leaves the
					// stored value unchanged. Parsed values are clamped to 0..999, so "1500"
					// stores 999 and "-5" stores 0.
					if (int.TryParse(text, out value))
					{
						if (value < 0) value = 0;
						else if (999 <= value) value = 999;

						Database<JALRERA.Manager.Database>.Instance.SaveData.BaseData.DiaToll = value;
					}
				});

			_inputMoney.OnValueChangedAsObservable()
				.Subscribe(text =>
				{
					long value;
					// Money is parsed as a long and clamped to 0..999999999999, a range beyond
					// int.
					if (long.TryParse(text, out value))
					{
						if (value < 0) value = 0L;
						else if (999999999999L <= value) value = 999999999999L;

						Database<JALRERA.Manager.Database>.Instance.SaveData.BaseData.Money = value;
					}
				});

			_inputGacha.OnValueChangedAsObservable()
				.Subscribe(text =>
				{
					int value;
					if (int.TryParse(text, out value))
					{
						// Same rule as the credit field: 0..999.
						if (value < 0) value = 0;
						else if (999 <= value) value = 999;

						Database<JALRERA.Manager.Database>.Instance.SaveData.BaseData.GachaTicket = value;
					}
				});

			_inputTicket.OnValueChangedAsObservable()
				.Subscribe(text =>
				{
					int value;
					if (int.TryParse(text, out value))
					{
						// Character tickets are clamped to 0..3, so "7" stores 3.
						if (value < 0) value = 0;
						else if (3 <= value) value = 3;

						Database<JALRERA.Manager.Database>.Instance.SaveData.BaseData.CharacterTicket = value;
					}
				});
			_btnFullRecoverTicket.OnClickAsObservable()
				.Subscribe(_ => {
					Database<JALRERA.Manager.Database>.Instance.SaveData.RecoveryTicket();
				});

			_btnLINELogin.OnClickAsObservable()
				.Subscribe();

			_btnLINEWebLogin.OnClickAsObservable()
				.Subscribe();

			_btnOpenStg.OnClickAsObservable()
				.Subscribe();
		}
	}
}
