/*
 * Shows one grade's score table as a tweened panel: the static opener stores the grade, and the
 * subscription made in Start activates the matching contents.
 */
using System;
using UniRx;
using UnityEngine;
using JALRERA.UI;

namespace JALRERA.Slot
{
    /// <summary>
    /// スロットの配当表（ヘルプ）
    /// <para>Shows the score table of the grade it was opened with.</para>
    /// </summary>
    public class SlotScorePanel : TweenBaseObject<SlotScorePanel>
    {
        [Header("Contents")]
        [SerializeField] private GameObject _contentsBeginner;
        [SerializeField] private GameObject _contentsSenior;

        /// <summary>
        /// Defaults to Beginner until a grade is set.
        /// </summary>
        private readonly ReactiveProperty<Grade> _gradeProperty = new ReactiveProperty<Grade>(Grade.Beginner);

        /// <summary>
        /// グレードを指定して表示する
        /// </summary>
        /// <param name="grade">グレード</param>
        /// <param name="parent">親</param>
        public static IObservable<SlotScorePanel> ShowContentsAsObservable(Grade grade, Transform parent)
        {
            // Forced notify pushes the grade even when it is unchanged, and the ReactiveProperty
            // also hands its current value to the later subscription in Start.
            return ShowContentsAsObservable(parent)
                .Do(panel => { panel._gradeProperty.SetValueAndForceNotify(grade); });
        }

        protected override void Start()
        {
            base.Start();

            _gradeProperty
                .Subscribe(grade => {
                    _contentsBeginner.SetActive(grade == Grade.Beginner);
                    // Every grade other than Beginner shows the senior table.
                    _contentsSenior.SetActive(grade != Grade.Beginner);
                })
                .AddTo(this);
        }
    }
}
