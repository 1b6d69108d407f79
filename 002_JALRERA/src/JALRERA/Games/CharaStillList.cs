/*
 * Opens a cover-flow viewer of a character's released stills, starting at the still the caller
 * chose. Setting CharaStillsRow loads the viewer prefab and stores it in EasyFlowObject. When both
 * are set, a second subscription shows this screen, sizes the cover list to the released rows, and
 * fills each cover with its still texture and a frame. A footer menu change destroys the viewer
 * object.
 */
using NAsoft_EasyFlow;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Utage;
using System.Runtime.CompilerServices;
using TMPro;

namespace JALRERA.Games
{
    public class CharaStillList : TweenBaseObject<CharaStillList>
    {
        /// <summary>
        /// Prefab names loaded from the prefabs bundle: the cover-flow list and the frame placed on
        /// each cover.
        /// </summary>
        const string NEW_LIST = "CharaStillList_EF";
        const string NEW_FRAME = "CharaStillListFrame_EF";

        /// <summary>
        /// This property is not created here; the caller assigns one, and Start subscribes to it,
        /// so it must be set before Start runs.
        /// </summary>
        public ReactiveProperty<CharaStillsRow> CharaStillsRow;
        public ReactiveProperty<EasyFlow_UGUI> EasyFlowObject = new ReactiveProperty<EasyFlow_UGUI>();

        protected override void Start()
        {
            base.Start();

            // Still textures are read from the Utage path, under a folder named for the runtime
            // asset bundle target.
            var basePath = FilePathUtil.Combine(AppSettings.Utage.Path, AssetBundleHelper.RuntimeAssetBundleTarget().ToString());

            _btnClose.GetComponentInChildren<TextMeshProUGUI>().text = TMP_Extentions.ReturnTextKey("BackKana");

            //フッター切り替えによる削除
            // A viewer not loaded yet, or already removed, has nothing to destroy.
            UIManager.Footer.OnChangeFooterMenu.Where(_ => EasyFlowObject.Value != null).Subscribe(_ => { Destroy(EasyFlowObject.Value.gameObject); }).AddTo(this);


            //1冊目開始
            CharaStillsRow.Where(a => a != null && EasyFlowObject.Value == null).Subscribe(row =>
            {
                // The EasyFlowObject null check in the Where above keeps a later row value from
                // loading a second viewer while one exists.
                AssetsManager.LoadingAsObservable<GameObject>("prefabs", NEW_LIST).Where(a => a != null).Subscribe(prefab =>
                {
                    // Force-notify triggers the second subscription below with the new viewer.
                    EasyFlowObject.SetValueAndForceNotify(Instantiate(prefab).GetComponent<EasyFlow_UGUI>());

                });

            }).AddTo(this);

            //2冊目開始
            EasyFlowObject.Where(a => a != null && CharaStillsRow.Value != null).Subscribe(easyFlow =>
            {
                _animationContents = easyFlow.gameObject;
                Show();

                //変数の初期化ができないため、ローカルで一次変数組む
                var rows = CharaStills.ReleasedMasterRows(CharaStillsRow.Value.CharaID);
                // The start index is the chosen still's position among released rows, so the third
                // released still gives 2; IndexOf returns -1 when the row is not among them.
                easyFlow.saveData.beginFlowIndex = rows.IndexOf(CharaStillsRow.Value);
                // The cover count matches the released rows, so each cover maps to one row by
                // index.
                easyFlow.ChangeCoverCount(rows.Count);

                easyFlow.coverList.ForEach(cover =>
                {
                    // Each cover is moved to the EasyFlow layer and emptied of child objects
                    // before its frame is added.
                    cover.gameObject.layer = LayerMask.NameToLayer("EasyFlow");
                    cover.transform.RemoveChildrens();

                    // The cover's index in coverList picks its row, which relies on both lists
                    // having the same length and order.
                    var stillsRow = rows[easyFlow.coverList.IndexOf(cover)];
                    var stillPath = string.Format("{0}/Texture/Character/Still/{1}.png", basePath, stillsRow.FileName);
                    // The texture loads as a coroutine observable while the frame prefab loads
                    // separately, so either may finish first.
                    LoadSitllAsync(cover, stillPath).ToObservable().Subscribe();

                    AssetsManager.LoadingAsObservable<GameObject>("prefabs", NEW_FRAME).Subscribe(prefab =>
                    {
                        var frameImage = Instantiate(prefab).GetComponent<Image>();
                        frameImage.rectTransform.SetParent(cover.transform);
                        frameImage.rectTransform.localScale = Vector3.one;
                        frameImage.rectTransform.localPosition = Vector3.zero;

                        // sizeDelta becomes (16, 16); its visible effect depends on the frame
                        // prefab's anchors.
                        frameImage.rectTransform.sizeDelta = Vector2.one * 16;
                    });
                });
                easyFlow._OnMouseUp();

            }).AddTo(this);

        }


        /// <summary>
        /// Waits one frame at a time until the Utage file reports that loading has ended, then
        /// hands its texture to the cover; the wait has no timeout.
        /// </summary>
        private IEnumerator LoadSitllAsync(Cover cover, string path)
        {
            var file = AssetFileManager.Load(path, this);
            while (!file.IsLoadEnd)
            {
                yield return null;
            }
            cover.SetTexture(file.Texture);
        }

    }
}
