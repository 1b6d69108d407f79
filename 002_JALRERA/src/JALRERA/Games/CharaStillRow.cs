/*
 * Shows one still in a character's album grid and decides what tapping it does. CreateAsObservable
 * sets CharaStillsRow. Start then loads the still texture and wires the button, which opens the
 * still viewer with this row, the premium purchase view, or a dialog showing the row's comment.
 */
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace JALRERA.Games
{
    public class CharaStillRow : ContentChildren<CharaStillRow>
    {
        [SerializeField] RawImage _imgStill;
        [SerializeField] Button _btnContents;
        public ReactiveProperty<CharaStillsRow> CharaStillsRow = new ReactiveProperty<CharaStillsRow>();

        public static IObservable<CharaStillRow> CreateAsObservable(CharaStillsRow charaStillsRow)
        {
            return ContentChildren<CharaStillRow>.CreateAsObservable().Do(row =>
            {
                row.CharaStillsRow.SetValueAndForceNotify(charaStillsRow);
            });
        }

        void Start()
        {
            var basePath = FilePathUtil.Combine(AppSettings.Utage.Path, AssetBundleHelper.RuntimeAssetBundleTarget().ToString());

            // The button becomes the selection target, and a selection event runs the same path as
            // a click.
            this.targetObject = _btnContents.gameObject;
            selectedObserver.Subscribe(_ => _btnContents.onClick.Invoke());

            _btnContents.OnClickAsObservable().Subscribe(_ =>
            {
                AnalyticsManager.SelectContent("ボタン", "スチル表示");
                SoundManager.PlaySE("OK");

                // Checked at tap time, so a still released after the row was built opens the
                // viewer; debug builds treat every still as released.
                var isReleased = AppSettings.IsDebugBuild || CharaStillsRow.Value.IsReleased();

                if (isReleased)
                {
                    TweenBaseObject<CharaStillList>.ShowContentsAsObservable()
                        .Subscribe(list =>
                        {
                            // The viewer gets this row's property itself, so it starts from the
                            // same still object.
                            list.CharaStillsRow = CharaStillsRow;
                        });
                }
                else
                {
                    // Only special stills can lead to a purchase; other locked stills just show
                    // their comment.
                    if(CharaStillsRow.Value.IsSpecial)
                    {
                        // Null when the player does not have the character, in which case only the
                        // comment is shown.
                        var charaData = Characters.FindSaveData(CharaStillsRow.Value.CharaID);
                        if (charaData != null)
                        {
                            // The purchase view appears once the character's current scenario
                            // chapter is past this still's chapter, or the character is at max
                            // level. For example, a chapter 2 still is offered at chapter 3 but
                            // not at chapter 2.
                            if (CharaStillsRow.Value.Chapter < charaData.ScenarioLevelsRow().Chapter || charaData.IsLevelMax())
                            {
                                TweenBaseObject<CharaPremiumDetail>.ShowContentsAsObservable().Subscribe(detail =>
                                {
                                    // Both detail properties are filled here, and the detail's
                                    // purchased check runs again when either of them is set.
                                    detail.CharacterData.SetValueAndForceNotify(charaData);
                                    detail.CharaStillData.SetValueAndForceNotify(CharaStillsRow.Value);
                                });
                            }
                            else
                            {
                                Dialog.Open(DialogStyle.OK, CharaStillsRow.Value.Comment);
                            }
                        }
                        else
                        {
                            //キャラ未入手
                            Dialog.Open(DialogStyle.OK, CharaStillsRow.Value.Comment);
                        }
                    }
                    else
                    {
                        //プレミアムストーリー以外ではメッセージを表示のみ
                        Dialog.Open(DialogStyle.OK, CharaStillsRow.Value.Comment);
                    }
                }
            });

            // Each row value is mapped to a still path, and SelectMany runs the loading coroutine
            // for it.
            CharaStillsRow.Select(row => string.Format("{0}/Texture/Character/Still/{1}.png", basePath, row.FileName)).SelectMany(path => LoadSitllAsync(path).ToObservable()).Subscribe();
        }

        private IEnumerator LoadSitllAsync(string path)
        {
            // The release check is repeated here, so a locked still loads nothing and keeps
            // whatever texture the prefab had; the final yield ends the coroutine one frame later
            // in both cases.
            var isReleased = AppSettings.IsDebugBuild || CharaStillsRow.Value.IsReleased();

            if (isReleased)
            {
                var file = AssetFileManager.Load(path, this);
                while (!file.IsLoadEnd)
                {
                    yield return null;
                }
                _imgStill.texture = file.Texture;
            }

            yield return null;
        }

    }
}
