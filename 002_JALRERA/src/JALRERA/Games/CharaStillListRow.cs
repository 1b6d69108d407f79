/*
 * Shows one album still thumbnail: a released still loads by file name from its character's
 * folder, while an unreleased one shows the Empty sprite from a utility folder.
 */
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CharaStillListRow : ContentChildren<CharaStillListRow>
    {
        [SerializeField] Image _imgStill;

        public void ContentsUpdate(CharaStillsRow row)
        {
            var asset = string.Format("Charas/album/still/{0}", row.IsReleased() ? row.CharaID.ID() : "utility");
            _imgStill.LoadingSprite(asset, row.IsReleased() ? row.FileName : "Empty");
        }
    }
}
