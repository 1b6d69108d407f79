/*
 * One tile on a reel. When its reactive pattern is set to anything other than Empty, it loads into
 * its image the sprite from "patterns" named after the pattern's enum name in "G" format.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using JALRERA.Utility;

namespace JALRERA.Slot
{
    /// <summary>
    /// スロットのプリント物1枚のリール上の絵
    /// </summary>
    public class SlotReelPattern : UIBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private Image _imgPattern;
        [SerializeField] private TextMeshProUGUI _txtIndex;
        
        /// <summary>
        /// 絵柄
        /// </summary>
        public ReactiveProperty<Pattern> PatternProperty = new ReactiveProperty<Pattern>(Pattern.Empty);
        
        public RectTransform RectTransForm { get { return _rectTransform; } }


        /// <summary>
        /// Register event
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // Setting Empty loads nothing, so the tile keeps whatever sprite it already shows.
            PatternProperty.Where(pattern => pattern != Pattern.Empty).SelectMany(pattern => _imgPattern.LoadingSpriteAsObservable("patterns", pattern.ToString("G"))).Subscribe();
            // ローディング
        }
    }
}
