/*
 * Shows one character entry in a list and opens that character's detail view when the entry is
 * tapped. CreateAsObservable builds the row and pushes the character data into CharactersRow.
 * Start wires the button and redraws the portrait, name and selection mark each time that property
 * receives a non-null row.
 */
using JALRERA;
using JALRERA.UI;
using JALRERA.Utility;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PrimeFramework;
using JALRERA.Games.UI.Utages;
using System.Runtime.InteropServices;
using TMPro;
using JALRERA.Manager;
using Utage;
using NAsoft_EasyFlow;



namespace JALRERA.Games
{
    public class CharaListRow : ContentChildren<CharaListRow>
    {
        [SerializeField] Image _imgBackground;
        [SerializeField] Button _btnContents;
        [SerializeField] Image _imgSelectPerl;
        [SerializeField] Image _imgRibbon;
        [SerializeField] TextMeshProUGUI _txtName;
        [SerializeField] Image _imgChara;
        /// <summary>
        /// The click handler reads this property, and it is handed by reference to the detail view,
        /// so the detail shares this same property rather than a copy.
        /// </summary>
        public readonly ReactiveProperty<CharactersRow> CharactersRow = new ReactiveProperty<CharactersRow>();

        public static IObservable<CharaListRow> CreateAsObservable(CharactersRow charaRow)
        {
            return ContentChildren<CharaListRow>.CreateAsObservable().Do(row =>
            {
                // Force-notify makes the redraw subscription in Start run even if the same row
                // object is set again.
                row.CharactersRow.SetValueAndForceNotify(charaRow);
            });
        }

        void Start()
        {
            _btnContents.OnClickAsObservable().Subscribe(_ =>
            {
                SoundManager.PlaySE("OK");
                AnalyticsManager.SelectContent("ボタン", CharactersRow.Value.Name);

                // Only characters that have appeared open their detail (profile, avatar, album,
                // contract); others just get an info dialog.
                if (CharactersRow.Value.Enable)
                {
                    TweenBaseObject<CharaDetail>.ShowContentsAsObservable().Subscribe(detail =>
                    {
                        detail.CloseButtonEnable.SetValueAndForceNotify(true);
                        // The detail receives this row's own reactive property, so it reads the
                        // same character object this row shows.
                        detail.CharactersRow = CharactersRow;
                        // Restores the list screen analytics name when the detail closes.
                        detail.OnCloseComplete += () => AnalyticsManager.ContentScreen("キャラクター一覧", "CharaList");
                    });
                }
                else
                {
                    //未登場キャラをタップ
                    Dialog.Open(DialogStyle.OK, TMP_Extentions.ReturnTextKey("InfoAddChara"));
                }
            });

            // Where skips the initial null of a fresh ReactiveProperty, so nothing is drawn until
            // CreateAsObservable supplies a row.
            CharactersRow.Where(row => row != null).Subscribe(charaRow =>
            {
                var isDisable = !charaRow.Enable;

                _imgChara.LoadingSprite("characters", charaRow.Spell);
                // A character that is not enabled is drawn as a black silhouette with a grey
                // placeholder name, so its look and name stay hidden.
                _imgChara.color = isDisable ? Color.black : Color.white;
                _txtName.text = isDisable ? "？？？" : charaRow.Name;
                _txtName.color = isDisable ? Color.gray : charaRow.ThemeColor();
                // The pearl marker appears only for an enabled character whose ID matches the
                // current character's ID; a disabled row never shows it, even when the IDs match.
                _imgSelectPerl.enabled = !isDisable && Characters.CurrentData().CharacterID == charaRow.ID;
            });
        }
    }
}
