/*
 * Provides a debug panel for the talk scene that is wired up only when AppSettings.IsDebugBuild is
 * true. DebugCode connects the controls: a home button, a toggle that shows the menu,
 * per-character toggles enabled from the character master, scenario-type toggles that relabel and
 * reset two parameter inputs, and a start button whose state is checked every frame. IsLimmitOff
 * and UpdateDebugText are public and not used in this class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using UniRx;
using UniRx.Triggers;
using JALRERA.UI;
using JALRERA.Utility;

namespace JALRERA.Games.UI.Utages
{
    public class TalkDebug : MonoBehaviour
    {
        [Header("Utage")]
        [SerializeField]
        private AdvEngine _engine = default;

        /// <summary>
        /// Uses the serialized engine, or finds one in the scene on first use and caches it.
        /// </summary>
        AdvEngine Engine => _engine ?? ( _engine = FindObjectOfType<AdvEngine>() );

        [SerializeField]
        private GameObject _debugPanel = default;

        [SerializeField]
        private Toggle _debugToggle = default;

        [SerializeField]
        private GameObject _debugMenu = default;

        [SerializeField]
        private Toggle _toggleLimitOff = default;

        [SerializeField]
        private List<Toggle> _togglesChara = default;

        [SerializeField]
        private Button _btnScenarioStart = default;

        [SerializeField]
        private ToggleGroup _toggleGroup = default;

        [SerializeField]
        private List<Toggle> _toggles = default;

        [SerializeField]
        private Text _txtParam1 = default;

        [SerializeField]
        private InputField _inputParam1 = default;

        [SerializeField]
        private Text _txtParam2 = default;

        [SerializeField]
        private InputField _inputParam2 = default;

        [SerializeField]
        private Text _txtDebug = default;

        [SerializeField]
        private Button _btnBackHome = default;

        /// <summary>
        /// Reports whether the limit-off debug toggle is checked.
        /// </summary>
        public bool IsLimmitOff => _toggleLimitOff.isOn;

        void Start()
        {
            if ( AppSettings.IsDebugBuild )
            {
                DebugCode();
                _debugPanel.gameObject.SetActive( true );
            }
        }

        /// <summary>
        /// Shows the current character's favorability progress as current and next values for both
        /// money and love.
        /// </summary>
        public void UpdateDebugText()
        {
            UserCharaDataRow current = Characters.CurrentData();
            UserCharaDataRow.FavorabilityRate rate = current.FavorabilityData();

            _txtDebug.text = $"{ $"CurrentPoint : { rate.Money.Current } NextPoint : { rate.Money.Next }" }\n{ $"CurrentLove : { rate.Love.Current } NextLove : { rate.Love.Next }" }";
        }

        void DebugCode()
        {
            _btnBackHome.OnClickAsObservable().Subscribe( _ =>
            {
                // Re-enables the menu canvas before loading Home.
                JALRERA.Manager.UIManager.MenuUiCanvas.enabled = true;
                JALRERA.Manager.UIManager.LoadSceneAnimateAsObservable( "Home", false ).Subscribe();
            } );

            _debugToggle.OnValueChangedAsObservable().Subscribe( isOn =>
            {
                _debugMenu.SetActive( isOn );
            } );

            // _togglesChara[i] corresponds to Characters.Master()[i]. Toggles for disabled
            // characters are made unclickable and given no handler.
            _togglesChara.ForEach( toggle =>
            {
                if ( Characters.Master()[ _togglesChara.IndexOf( toggle ) ].Enable )
                {
                    // Changes made while the engine is loading are ignored, so interactability is
                    // not updated then.
                    toggle.OnValueChangedAsObservable().Where( _ => !Engine.IsLoading ).Subscribe( isOn =>
                    {
                        toggle.interactable = !isOn;
                    } );
                }
                else
                {
                    toggle.interactable = false;
                }
            } );

            _toggles.ForEach( toggle =>
            {
                // Reacts only when a scenario toggle turns on, passing that toggle's index to the
                // handler.
                toggle.OnValueChangedAsObservable().Where( isOn => isOn ).Select( _ => _toggles.IndexOf( toggle ) ).Subscribe( index =>
                {
                    _txtParam1.gameObject.SetActive( true );
                    _txtParam2.gameObject.SetActive( true );

                    // Both inputs are reset to "1" on each selection, which also satisfies the
                    // start button's non-empty check.
                    _inputParam1.text = "1";
                    _inputParam2.text = "1";

                    // Index 2 and 3 hide the first label, and 6 hides both. _txtParam1's text is
                    // set only in case 5, so other cases keep whatever it last held.
                    switch ( index )
                    {
                        case 0:
                            _txtParam2.text = "QuestionID";
                            break;

                        case 1:
                            _txtParam2.text = "TalkID";
                            break;

                        case 2:
                            _txtParam2.text = "OrderID";
                            _txtParam1.gameObject.SetActive( false );
                            break;
                        case 3:
                            _txtParam2.text = "PresentID";
                            _txtParam1.gameObject.SetActive( false );
                            break;
                        case 4:
                            _txtParam2.text = "EP";
                            break;
                        case 5:
                            _txtParam1.text = "Chapter";
                            _txtParam2.text = "EP";
                            break;
                        case 6:
                            _txtParam1.gameObject.SetActive( false );
                            _txtParam2.gameObject.SetActive( false );
                            break;
                    }
                } );
            } );

            // Runs every frame. DistinctUntilChanged limits button updates to the frames where the
            // start condition actually changes.
            _toggleGroup.UpdateAsObservable().Select( _ =>
            {
                // Starting needs a toggle on in the group and both inputs non-empty.
                return _toggleGroup.AnyTogglesOn() && !string.IsNullOrEmpty( _inputParam1.text ) && !string.IsNullOrEmpty( _inputParam2.text );
            } ).DistinctUntilChanged().Subscribe( canStart =>
            {
                _btnScenarioStart.interactable = canStart;
                _btnScenarioStart.GetComponentInChildren<Text>().color = canStart ? Color.white : Color.gray;
            } );
        }
    }

}
