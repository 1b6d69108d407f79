/*
 * Counts used talk actions, up to MaxActionCount, and mirrors the count onto a row of indicator
 * images. CountUp increments the reactive counter, and the subscription in Start repaints every
 * image whenever the count is between 0 and MaxActionCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Utility;
using UniRx;

namespace JALRERA.Games.UI.Utages.HellTalk
{
    public class TalkCounter : MonoBehaviour
    {
        public IntReactiveProperty ActionCounterProperty = new IntReactiveProperty( 0 );

        public const int MaxActionCount = 4;

        [SerializeField]
        private List<Image> _imageTalkCounter = default;

        [SerializeField]
        private Sprite _spriteTalkOff = default;

        [SerializeField]
        private Sprite _spriteTalkOn = default;

        /// <summary>
        /// True once the counter reaches MaxActionCount.
        /// </summary>
        public bool IsLimmitActed => ActionCounterProperty.Value >= MaxActionCount;

        private void Start()
        {
            ActionCounterProperty.Where( counter => counter >= 0 && counter <= MaxActionCount  )
                .Subscribe( counter =>
                {
                    _imageTalkCounter.ToObservable().Subscribe( image =>
                    {
                        // Images whose index is below the counter get the off sprite. With counter
                        // 1 and four images, image 0 shows off and images 1 to 3 show on.
                        image.sprite = _imageTalkCounter.IndexOf( image ) < counter ? _spriteTalkOff : _spriteTalkOn;
                    } );
                } );
        }

        public void CountUp()
        {
            // Forces a notification so the images are repainted on every call.
            ActionCounterProperty.SetValueAndForceNotify( ActionCounterProperty.Value + 1 );
        }
    }
}
