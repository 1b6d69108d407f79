/*
 * Draws one creature in the summon list and forwards taps on it. The owning list binds SummonRow
 * and assigns the shared SummonSelected before the row can be tapped. The reward and summon
 * buttons both push the bound creature there, and the detail button opens SummonDetail. Unowned
 * creatures have icon, name and level hidden, and a completed dispatch hides them too and blocks
 * the summon button.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;

using JALRERA.Utility;
using JALRERA.Manager;
using JALRERA.UI;

namespace JALRERA.Games
{
	public class SummonListRow : ContentChildren<SummonListRow>
	{
		[SerializeField] TextMeshProUGUI _txtLevel;
		[SerializeField] TextMeshProUGUI _txtName;
		[SerializeField] Button _btnSummon;
		[SerializeField] Button _btnDetail;
		[SerializeField] Image _imgBaseBG;
		[SerializeField] Image _imgIcon;
		[SerializeField] Image _imgIconFrame;
		[SerializeField] Image _imgTypeBG;
		[SerializeField] DispatchCondition _dispatchCondition;
		[SerializeField] Button _btnRewardGet;
		[SerializeField] TextMeshProUGUI _txtAcceptance;

		public Button ButtonRewardGet
		{
			get { return _btnRewardGet; }
		}

		public ReactiveProperty<SummonCharactersRow> SummonRow = new ReactiveProperty<SummonCharactersRow>();
		public ReactiveProperty<SummonCharactersRow> SummonSelected;

		void Start()
		{
			_txtAcceptance.SetTextKey("Acceptance");
			targetObject = _btnSummon.gameObject;

			// 選択中はSummonSelectedを通知
			selectedObserver
				.Where(_ => SummonRow.Value != null)
				.Subscribe(_ => _btnSummon.onClick.Invoke());

			_btnRewardGet
				.OnClickAsObservable()
				.Subscribe(_ => SummonSelected.SetValueAndForceNotify(SummonRow.Value));

			_btnSummon
				.OnClickAsObservable()
				.Where(_ => _btnSummon.enabled)
				.Subscribe(_ => SummonSelected.SetValueAndForceNotify(SummonRow.Value));

			_btnDetail
				.OnClickAsObservable()
				.Subscribe(_ =>
				{
					SoundManager.PlaySE("OK");
					AnalyticsManager.SelectContent("ボタン", SummonRow.Value.Name);
					AnalyticsManager.SelectContent("ボタン", "小鬼詳細");

					SummonDetail.ShowContentsAsObservable()
						.Subscribe(detail => 
						{
							detail.ContentsUpdate(SummonRow.Value);
							detail.OnCloseComplete += () => AnalyticsManager.ContentScreen("小鬼使役", "StaffList");
						});
				});

			SummonRow
				.Where(row => row != null)
				.Subscribe(row =>
				{
					var data = SummonCharacters.FindSaveData(row.ID);
					// Creatures without save data are not owned; their icon, name and level stay
					// hidden and no dispatch state is pushed.
					var isEnable = data != null;

					_imgIcon.enabled = isEnable;
					_txtName.enabled = isEnable;
					_txtLevel.enabled = isEnable;
					_imgIcon.LoadingSprite("summons", row.ID);
					_imgTypeBG.LoadingSprite("utilities",
						row.IsBalanceType() ? "BgGreen" : (row.TypeID == 1) ? "BgPink" : "BgBlue");

					_txtName.text = row.Name;
					if (isEnable)
					{
						// Reads "Max" at the level cap, otherwise for example "Lv.7".
						_txtLevel.text = (data.IsLevelMax()) ? "Max" : $"Lv.{data.Level}";
						_dispatchCondition.SummonDispatch.SetValueAndForceNotify(data.DispatchData());
					}
				});

			_dispatchCondition.IsDispatchComplete
				.Subscribe(isCompleted =>
				{
					// A completed dispatch also hides name, level and icon, overriding what the
					// SummonRow subscription enabled.
					_btnSummon.enabled = !isCompleted;
					if (isCompleted)
					{
						_txtName.enabled = false;
						_txtLevel.enabled = false;
						_imgIcon.enabled = false;
					}
				});
		}
	}
}
