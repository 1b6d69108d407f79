/*
 * Spawns and counts the tap game's characters and treasure boxes under two parent objects, and
 * mirrors those counts into PlayerPrefs. Every count is recomputed from the parents' current
 * children on each read. Characters plus unopened treasure boxes share one cap of MaxSpawnNumber,
 * and each spawn method returns without spawning once it is reached. PointModule calls in to spawn
 * boxes and store counts, and BackUi calls Clear when leaving the game.
 */
using Games.Scripts.TapGame.Actor;
using PrimeFramework.Event;
using System.Collections.Generic;
using System.Linq;
using Games.Scripts.TapGame.Manager;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;
using UnityEngine;

namespace Games.Scripts.TapGame.Module
{
    public class ActorFactoryModule : IndependentModule
    {
        /// <summary>
        /// 最大生成個数
        /// </summary>
        [SerializeField]
        private const int MaxSpawnNumber = 30;
        
        [SerializeField]
        private SdActor _sdMobActorPrefab;
        
        [SerializeField]
        private TreasureActor _treasureActor;
        
        [SerializeField]
        private GameObject _sdActorParent;
        
        [SerializeField]
        private GameObject _treasureParent;
        
        // エフェクトの送信先
        [SerializeField]
        private GameObject _effectTarget;

        /// <summary>
        /// セーブデータ用Key
        /// </summary>
        private const string KeySdActorCount = "KeySdActorCount";       
        private const string KeyTreasureRedCount = "KeyTreasureRedCount";        
        private const string KeyTreasureBlueCount = "KeyTreasureBlueCount";
        
        /// <summary>
        /// PointModule handles character points only while this is true and at least one live
        /// character exists.
        /// </summary>
        public BoolReactiveProperty CanMoving = new BoolReactiveProperty();

        /// <summary>
        /// Enumerates only direct children of the parent, not deeper descendants.
        /// </summary>
        private IEnumerable<Transform> SdActorTransforms => _sdActorParent.transform.Cast<Transform>();
        
        private IEnumerable<Transform> TreasureTransforms => _treasureParent.transform.Cast<Transform>();

        /// <summary>
        /// 現在の時間で生成された赤宝箱の数を取得する
        /// </summary>
        public int CurrentTreasureRedCount => TreasureTransforms
            .Select(c => c.GetComponent<TreasureActor>())
            .Count(t => t.IsRed && t.IsOpen == false);
        
        /// <summary>
        /// 現在の時間で生成された青宝箱の数を取得する
        /// </summary>
        public int CurrentTreasureBlueCount => TreasureTransforms
            .Select(c => c.GetComponent<TreasureActor>())
            .Count(t => !t.IsRed && t.IsOpen == false);

        /// <summary>
        /// 生成上限に達しているかどうか
        /// </summary>
        public bool IsGeneratingUpToMax => MaxSpawnNumber <= SdActorCount + CurrentTreasureRedCount + CurrentTreasureBlueCount;

        /// <summary>
        /// 小悪魔が生成されているかどうか
        /// </summary>
        public bool HasSdCharacter => 0 != SdActors.Count;

        /// <summary>
        /// Unset keys read as 0; these setters do not call PlayerPrefs.Save, though PointModule
        /// saves after writing "Spirit".
        /// </summary>
        public static int LocalSdActorCount
        {
            get => PlayerPrefs.GetInt(KeySdActorCount);
            set => PlayerPrefs.SetInt(KeySdActorCount, value);
        }

        public static int LocalTreasureRedCount
        {
            get => PlayerPrefs.GetInt(KeyTreasureRedCount);
            set => PlayerPrefs.SetInt(KeyTreasureRedCount, value);
        }
        
        public static int LocalTreasureBlueCount
        {
            get => PlayerPrefs.GetInt(KeyTreasureBlueCount);
            set => PlayerPrefs.SetInt(KeyTreasureBlueCount, value);
        }

        public GameObject EffectTarget => _effectTarget;

        public int SdActorCount => SdActors.Count;

        /// <summary>
        /// Children without an SdActor, or flagged IsDestroyed, are left out, so actors being
        /// removed no longer count.
        /// </summary>
        private List<SdActor> SdActors => SdActorTransforms
            .Select(child => child.GetComponent<SdActor>())
            .ToList()
            .FindAll(actor => actor != null && actor.IsDestroyed == false);

        /// <summary>
        /// Counts characters spawned by this instance; Clear does not reset it.
        /// </summary>
        private int _spawnCount;
        
        public void SpawnCharacter(bool isAlready = false)
        {
            if (IsGeneratingUpToMax) return;

            // Created at the origin and then parented; SetParent keeps the world position by
            // default.
            var actor = Object.Instantiate(_sdMobActorPrefab, Vector3.zero, Quaternion.identity);
            actor.gameObject.transform.SetParent(_sdActorParent.transform);
            actor.Initialize(isAlready);
            // Each new character gets the next sort value: 0 for the first, 1 for the second, and
            // so on; ForceNotify alerts subscribers even if the value is unchanged.
            actor.ZSortOrder.SetValueAndForceNotify(_spawnCount);
            _spawnCount++;
        }

        public void SpawnTreasureBox()
        {
            // Besides the cap, random boxes also wait for the tutorial to be completed, which the
            // red and blue variants do not check.
            if (IsGeneratingUpToMax || TutorialManager.IsCompleted == false) return;
            var actor = Object.Instantiate(_treasureActor, Vector3.zero, Quaternion.identity);
            // Passes -1 to Initilaize, where the red and blue variants pass 0 and 2.
            actor.Initilaize(-1);
            actor.gameObject.transform.SetParent(_treasureParent.transform);
        }

        public void SpawnTreasureRedBox()
        {
            if (IsGeneratingUpToMax) return;
            var actor = Object.Instantiate(_treasureActor, Vector3.zero, Quaternion.identity);
            actor.Initilaize(0);
            actor.gameObject.transform.SetParent(_treasureParent.transform);
        }
        
        public void SpawnTreasureBlueBox()
        {
            if (IsGeneratingUpToMax) return;
            var actor = Object.Instantiate(_treasureActor, Vector3.zero, Quaternion.identity);
            actor.Initilaize(2);
            actor.gameObject.transform.SetParent(_treasureParent.transform);
        }

        /// <summary>
        /// ローカルデータ上のスポーン数= セーブデータ上のスポーン数にする
        /// </summary>
        public void UpdateLocalSdActorCount()
        {
            LocalSdActorCount = SdActorCount;
        }
        
        /// <summary>
        /// ローカルデータ上のスポーン数 = セーブデータ上のスポーン数にする
        /// </summary>
        public void UpdateLocalTreasureRedCount()
        {
            LocalTreasureRedCount = CurrentTreasureRedCount;
        }
        
        /// <summary>
        /// ローカルデータ上のスポーン数 = セーブデータ上のスポーン数に
        /// </summary>
        public void UpdateLocalTreasureBlueCount()
        {
            LocalTreasureBlueCount = CurrentTreasureBlueCount;
        }

        /// <summary>
        /// 生成した精霊と宝箱の削除を行う
        /// </summary>
        public void Clear()
        {
            // Each parent is checked on its own, so a missing one does not stop the other from
            // being cleared.
            if (_sdActorParent != null) UGUIExtensions.RemoveChildrens(_sdActorParent.transform);

            if (_treasureParent != null) UGUIExtensions.RemoveChildrens(_treasureParent.transform);
        }
    }
}
