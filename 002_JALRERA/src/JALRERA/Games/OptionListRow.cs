/*
 * Registers the action button as targetObject. It then forwards both button clicks and
 * selectedObserver notifications into the one public OnClickAction subject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrimeFramework.Semantic;
using UniRx;
using JALRERA.UI;
using JALRERA.Manager;

namespace JALRERA.Games
{
    public class OptionListRow : ContentChildren<OptionListRow>
    {
        [SerializeField]
        Button _btnAction = default;
        public Subject<Unit> OnClickAction = new Subject<Unit>();

        void Start()
        {
            targetObject = _btnAction.gameObject;
            _btnAction.OnClickAsObservable().Subscribe(OnClickAction.OnNext);
            selectedObserver.Subscribe(OnClickAction.OnNext);
        }
    }
}
