/*
 * Turns point events into saved currency, sometimes spawning a treasure box instead. Character
 * points come through AddCharacterPointEventer and are ignored unless actors may move and a live
 * character exists. Outside fever, each such event has a 5 percent chance to spawn a treasure box
 * instead of awarding points. Treasure points are always added. Both paths add to a running total
 * written under "Spirit" in PlayerPrefs, which BackUi reads on exit, and to the save data's money.
 */
using Games.Scripts.TapGame.Manager;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Semantic;
using PrimeFramework.Utilities;
using JALRERA.Manager;
using UniRx;
using UnityEngine;

namespace Games.Scripts.TapGame.Module
{
    public class PointModule : DependentModule, ISubcriber
    {
        /// <summary>
        /// Chance in percent passed to ProbabilityCalclator for each character point event.
        /// </summary>
        private const int SpawnTreasurePercent = 5;

        /// <summary>
        /// Starts at 0 for each instance, so the saved "Spirit" value holds what was earned since
        /// this module started.
        /// </summary>
        private int _spiritContainer;

        private ActorFactoryModule _actorFactoryModule;

        private SdSpawnerModule _sdSpawnerModule;

        private readonly Eventer<int> _addCharacterPoint = new Eventer<int>();
        private readonly Eventer<int> _addTreasurePoint = new Eventer<int>();
        
        public Eventer<int> CharacterPointEventer => _addCharacterPoint;
        
        public IEventerExecuter<int> AddCharacterPointEventer => _addCharacterPoint;
        
        public IEventerExecuter<int> AddTreasurePointEventer => _addTreasurePoint;

        void Start()
        {
            // Both dependencies are stored when the container resolves them; CanSpawn and the
            // event handler read them.
            Container.Bind<TapGameManager, ActorFactoryModule>(this)
                .Do(module => _actorFactoryModule = module)
                .Subscribe();

            Container.Bind<TapGameManager, SdSpawnerModule>(this)
                .Do(module => _sdSpawnerModule = module)
                .Subscribe();

            _addCharacterPoint.OnEventAsObservable.Where(_ => CanSpawn).Subscribe(point =>
            {
                // During fever no box is spawned; outside fever, about 5 of 100 events spawn a box
                // and the other 95 award points.
                if (_sdSpawnerModule.IsFeverTime.Value == false && ProbabilityCalclator.DetectFromPercent(SpawnTreasurePercent))
                {
                    // The stored red and blue counts are refreshed even if the spawn did nothing
                    // because of the cap or the tutorial.
                    _actorFactoryModule.SpawnTreasureBox();
                    _actorFactoryModule.UpdateLocalTreasureRedCount();
                    _actorFactoryModule.UpdateLocalTreasureBlueCount();
                }
                else
                {
                    Container.Bind<TapGameManager, PointModule>(this)
                        .Do(module =>
                        {
                            AddPoint(point);
                        })
                        .Subscribe();
                }
            });
            
            _addTreasurePoint.OnEventAsObservable.Subscribe(AddTreasurePoint);
        }

        private bool CanSpawn => _actorFactoryModule.CanMoving.Value && _actorFactoryModule.HasSdCharacter;

        private void AddPoint(int point)
        {
             AddSpirit(point);
            // After awarding points, the stored character count is set to the live count.
            ActorFactoryModule.LocalSdActorCount = _actorFactoryModule.SdActorCount;
        }

        private void AddTreasurePoint(int point)
        {
            AddSpirit(point);
            ActorFactoryModule.LocalTreasureRedCount = _actorFactoryModule.CurrentTreasureRedCount;
            ActorFactoryModule.LocalTreasureBlueCount = _actorFactoryModule.CurrentTreasureBlueCount;
        }

        private void AddSpirit(int point)
        {
            _spiritContainer += point;
            // Example: with a total of 40, an event of 10 stores 50 under "Spirit", while AddMoney
            // receives only 10.
            PlayerPrefs.SetInt("Spirit", _spiritContainer);
            PlayerPrefs.Save();
            Database<JALRERA.Manager.Database>.Instance.SaveData.AddMoney(point);
        }
    }
}
