/*
 * Turns Unity's OnStateEnter callbacks, made for states this behaviour is attached to, into a
 * UniRx stream of AnimatorStateInfo values.
 */
using System;
using UniRx;
using UnityEngine;

namespace JALRERA.Utility.Components
{
    /// <summary>
    /// Animator state behaviour that reports each state entered.
    /// </summary>
    public class StateMachineObservalbes : StateMachineBehaviour
    {
        private readonly Subject<AnimatorStateInfo> _onStateEnter = new Subject<AnimatorStateInfo>();

        /// <summary>
        /// A plain Subject replays nothing: subscribers see only the entries made after they
        /// subscribe.
        /// </summary>
        public IObservable<AnimatorStateInfo> OnStateEnterObservable
        {
            get { return _onStateEnter; }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _onStateEnter.OnNext(stateInfo);
        }
    }
}
