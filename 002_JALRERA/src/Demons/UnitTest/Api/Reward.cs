/*
 * Drives the reward API for three reward types, calling the playback check and the
 * playback-present endpoint once per type. Each test waits on Initialize from AllApiTest before
 * making its call. It then yields on the observable wrapped by ToYieldInstruction, so the
 * coroutine ends only after the call finishes; results are not inspected.
 */
using System.Collections;
using System.Collections.Generic;
using _SQ.Scripts.Api;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;

namespace Demons.UnitTest.Api
{
    public class Reward : AllApiTest
    {
        public Reward() { }
        
        /// <summary>
        /// Sends the check request for BuyItemMovePlayBack; the three check tests differ only in
        /// the enum value they pass.
        /// </summary>
        [UnityTest]
        public IEnumerator RestorationBackUpAsObservableBuyItemMovePlayBack()
        {
            yield return Initialize();
            var api = Api.Reward.CheckPlayBackAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.BuyItemMovePlayBack).ToYieldInstruction();
            yield return api;
        }

        [UnityTest]
        public IEnumerator RestorationBackUpAsObservableGachaMoviePlayBack()
        {
            yield return Initialize();
            var api = Api.Reward.CheckPlayBackAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.GachaMoviePlayBack).ToYieldInstruction();
            yield return api;
        }

        [UnityTest]
        public IEnumerator RestorationBackUpAsObservableSlotPlayBack()
        {
            yield return Initialize();
            var api = Api.Reward.CheckPlayBackAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.SlotPlayBack).ToYieldInstruction();
            yield return api;
        }

        /// <summary>
        /// The present tests mirror the check tests, one per enum value, but call
        /// PlayBackPresentAsObservable instead.
        /// </summary>
        [UnityTest]
        public IEnumerator PlayBackPresentAsObservableBuyItemMovePlayBack()
        {
            yield return Initialize();
            var api = Api.Reward.PlayBackPresentAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.BuyItemMovePlayBack).ToYieldInstruction();
            yield return api;
        }

        [UnityTest]
        public IEnumerator PlayBackPresentAsObservableGachaMoviePlayBack()
        {
            yield return Initialize();
            var api = Api.Reward.PlayBackPresentAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.GachaMoviePlayBack).ToYieldInstruction();
            yield return api;
        }

        [UnityTest]
        public IEnumerator PlayBackPresentAsObservableSlotPlayBack()
        {
            yield return Initialize();
            // Without yielding api, the coroutine would end before the request's result arrives.
            var api = Api.Reward.PlayBackPresentAsObservable(_SQ.Scripts.Api.Reward.RewardTypeEnum.SlotPlayBack).ToYieldInstruction();
            yield return api;
        }
    }
}
