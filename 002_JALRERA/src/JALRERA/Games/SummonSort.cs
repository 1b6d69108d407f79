/*
 * Lets the player choose a sort direction, a sort key and an owned-only filter for summon
 * characters, saves each choice in PlayerPrefs, and applies the saved choices to the master list.
 * Start sets the localized labels, restores the toggles from the saved values through OrderUpdate,
 * then subscribes to the toggles so each new choice is written back. DataSort is static and reads
 * the same three PlayerPrefs keys, so it always uses whatever this panel last saved. For each
 * toggle list, the saved value is the toggle's list index, which is cast straight to an enum, so
 * the inspector order must follow the enum order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.UI;
using JALRERA.Utility;
using JALRERA.Manager;
using UniRx;
using System.Linq;
using System.Collections.Generic;

namespace JALRERA.Games
{
    public class SummonSort : TweenBaseObject<SummonSort>
    {
        [SerializeField]
        private TextMeshProUGUI _txtTitle = default;

        /// <summary>
        /// Index 0 must be the ascending toggle and index 1 the descending one, because the saved
        /// index is cast to SortOrder.
        /// </summary>
        [Header("Summon Sort")]
        [SerializeField]
        private List<Toggle> _toggleOrders = default;

        [SerializeField]
        private TextMeshProUGUI _txtAsc = default;
        [SerializeField]
        private TextMeshProUGUI _txtDesc = default;

        /// <summary>
        /// Order must be Rare, Type, Status, Bonus, since the saved index is cast to SortOption.
        /// </summary>
        [SerializeField]
        private List<Toggle> _toggleOptions = default;

        [SerializeField]
        private TextMeshProUGUI _txtOptionRera = default;
        [SerializeField]
        private TextMeshProUGUI _txtOptionType = default;
        [SerializeField]
        private TextMeshProUGUI _txtOptionState = default;
        [SerializeField]
        private TextMeshProUGUI _txtOptionBonus = default;

        /// <summary>
        /// Index 0 is the hidden toggle's sprite when off, index 1 when on.
        /// </summary>
        [SerializeField]
        private List<Sprite> _toggleImages = default;

        [SerializeField]
        private Toggle _toggleHidden = default;

        //===============================================================
        enum SortOrder
        {
            ASC,
            DESC
        }
        enum SortOption
        {
            Rare,
            Type,
            Status,
            Bonus
        }
        /// <summary>
        /// Off makes DataSort keep only master rows that have a save-data entry, and On keeps every
        /// row. Off is 0, so it is also the value used when nothing has been saved.
        /// </summary>
        enum ReleaseHidden
        {
            Off,
            On
        }
        //===============================================================

        protected override void Start()
        {
            base.Start();

            _txtTitle     .SetTextKey( "Sort" );
            _txtAsc       .SetTextKey( "Asc" );
            _txtDesc      .SetTextKey( "Desc" );
            _txtOptionRera.SetTextKey( "Rera" );
            _txtOptionType.SetTextKey( "Type" );
            _txtOptionState.SetTextKey( "State" );
            _txtOptionBonus.SetTextKey( "Bonus" );

            // Restores toggle state before the subscriptions below are made; those subscriptions
            // then pick up the restored values and style them.
            OrderUpdate();

            JALRERA.Manager.AnalyticsManager.SelectContent( "小鬼ソート", "SummonSort" );

            _toggleOrders.ForEach( toggle =>
            {
                toggle.OnValueChangedAsObservable().Subscribe( isOn =>
                {
                    // A selected toggle is grayed and locked so clicking it again can't clear the
                    // choice. A toggle that goes off becomes clickable and white again.
                    toggle.interactable = !isOn;
                    toggle.GetComponentsInChildren<Graphic>().ToList().ForEach( g => g.color = isOn ? Color.gray : Color.white );
                    // When IsShown is false, value changes only restyle the toggle, with no sound,
                    // analytics or saving.
                    if ( IsShown && isOn )
                    {
                        JALRERA.Manager.AnalyticsManager.SelectContent( "小鬼ソート", "SummonSort" );
                        JALRERA.Manager.SoundManager.PlaySE( "Select" );
                        // Saves the list index, which OrderUpdate and DataSort later cast to
                        // SortOrder.
                        PlayerPrefs.SetInt( "SortOrder", _toggleOrders.IndexOf( toggle ) );
                    }
                } );
            } );

            _toggleOptions.ForEach( toggle =>
            {
                toggle.OnValueChangedAsObservable().Subscribe( isOn =>
                {
                    toggle.interactable = !isOn;
                    toggle.GetComponentsInChildren<Graphic>().ToList().ForEach( g => g.color = isOn ? Color.gray : Color.white );
                    if ( IsShown && isOn )
                    {
                        JALRERA.Manager.SoundManager.PlaySE( "Select" );
                        PlayerPrefs.SetInt( "SortOption", _toggleOptions.IndexOf( toggle ) );
                    }
                } );
            } );

            _toggleHidden.OnValueChangedAsObservable().Subscribe( isOn =>
            {
                if ( IsShown )
                {
                    JALRERA.Manager.SoundManager.PlaySE( "Select" );
                    _toggleHidden.GetComponent<Image>().sprite = _toggleImages[ isOn ? 1 : 0 ];
                    // The saved value is inverted: on stores Off (0), so only owned characters are
                    // listed, and off stores On (1). The default of 0 therefore reads back as Off,
                    // and OrderUpdate shows the toggle on.
                    PlayerPrefs.SetInt( "ReleaseHidden", ( isOn ? (int)ReleaseHidden.Off : (int)ReleaseHidden.On ) );
                }
            } );
        }

        /// <summary>
        /// Reads the three saved settings, with 0 as the default for each, and selects and locks
        /// the matching toggles. For example, a saved SortOption of 2 selects _toggleOptions[2],
        /// which is Status.
        /// </summary>
        void OrderUpdate()
        {
            var order = (SortOrder)PlayerPrefs.GetInt( "SortOrder", 0 );
            var option = (SortOption)PlayerPrefs.GetInt( "SortOption", 0 );
            var hidden = (ReleaseHidden)PlayerPrefs.GetInt( "ReleaseHidden", 0 );

            _toggleOrders[ (int)order ].isOn = true;
            _toggleOrders[ (int)order ].interactable = false;

            _toggleOptions[ (int)option ].isOn= true;
            _toggleOptions[ (int)option ].interactable = false;

            _toggleHidden.isOn = hidden == ReleaseHidden.Off;
            _toggleHidden.GetComponent<Image>().sprite = _toggleImages[ hidden == ReleaseHidden.Off ? 1 : 0 ];

        }

        /// <summary>
        /// Builds a sorted copy of the master list from the saved settings. Ties on the chosen key
        /// are broken by ID in the same direction, so the order is fully determined.
        /// </summary>
        public static List<SummonCharactersRow> DataSort()
        {
            var order = (SortOrder)PlayerPrefs.GetInt( "SortOrder", 0 );
            var option = (SortOption)PlayerPrefs.GetInt( "SortOption", 0 );
            var hidden = (ReleaseHidden)PlayerPrefs.GetInt( "ReleaseHidden", 0 );

            // With ReleaseHidden.Off, a row is kept only if some save-data entry has a SummonID
            // equal to the row's ID. Otherwise the condition is true for every row.
            var list = SummonCharacters.Master().FindAll( row => 
                hidden != ReleaseHidden.Off || 
                SummonCharacters.SaveData().Exists( data => row.ID == data.SummonID )
            );

            var isASC = order == SortOrder.ASC;

            list.Sort( ( row1, row2 ) =>
            {
                var result = 0;
                // Each case swaps its operands for descending order instead of negating the
                // result.
                switch ( option )
                {
                    case SortOption.Status:
                        result = isASC
                            ? row1.WorkingTimeDate().CompareTo( row2.WorkingTimeDate() )
                            : row2.WorkingTimeDate().CompareTo( row1.WorkingTimeDate() );
                        break;
                    case SortOption.Rare:
                        result = isASC
                            ? row1.Rare.CompareTo( row2.Rare )
                            : row2.Rare.CompareTo( row1.Rare );
                        break;
                    case SortOption.Bonus:
                        result = isASC
                            ? row1.BonusDate().CompareTo( row2.BonusDate() )
                            : row2.BonusDate().CompareTo( row1.BonusDate() );
                        break;
                    case SortOption.Type:
                        result = isASC
                            ? row1.TypeID.CompareTo( row2.TypeID )
                            : row2.TypeID.CompareTo( row1.TypeID );
                        break;
                }

                // Example sorting by Rare with rows (ID 5, Rare 2), (ID 3, Rare 2) and (ID 1, Rare
                // 3): ascending gives IDs 3, 5, 1, and descending gives 1, 5, 3.
                return result == 0 
                    ? isASC 
                        ? row1.ID.CompareTo( row2.ID )
                        : row2.ID.CompareTo( row1.ID ) 
                    : result; 
            } );

            return list;
        }
    }
}
