/*
 * Spawns SD characters and treasure boxes through the ActorFactoryModule bound from
 * TapGameManager, and keeps one repeating spawn loop running whose pace depends on IsFeverTime.
 * When the module is bound, it restores stored counts of characters, red boxes and blue boxes,
 * then adds characters for the time passed since a saved street time. Every one of these spawns
 * stops once the factory reports its maximum. Each change of IsFeverTime disposes the running loop
 * and starts either the fast fever loop or the slow normal loop. The fever loop drives FeverTimer
 * and ends itself by setting IsFeverTime back to false, and CanSpawn gates every tick of both
 * loops.
 */
using System;
using Games.Scripts.TapGame.Manager;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Utilities;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Games.Scripts.TapGame.Module
{
    public class SdSpawnerModule : PrimeFramework.Event.IndependentModule, ISubcriber
    {
        /// <summary>
        /// Fever length in seconds: the fever loop ends at the first allowed tick whose elapsed
        /// time reaches this value.
        /// </summary>
        private const float FeverTime = 10f;
        /// <summary>
        /// Tick interval of the fever loop in seconds: at 0.1, a full fever gives up to 100 ticks,
        /// with elapsed times 0 to 9.9.
        /// </summary>
        private const float SpawnFeverRatePerSecond = 0.1f;
        /// <summary>
        /// Seconds between normal spawns, and also the seconds of absence that earn one catch-up
        /// spawn at startup.
        /// </summary>
        private const float SpawnNormalRatePerSecond = 10.0f;

        public UniRx.BoolReactiveProperty CanSpawn = new UniRx.BoolReactiveProperty();
        public UniRx.BoolReactiveProperty IsFeverTime = new BoolReactiveProperty(false);
        /// <summary>
        /// Remaining fever as a fraction, starting at 1 and falling toward 0 as the fever loop
        /// ticks.
        /// </summary>
        public FloatReactiveProperty FeverTimer = new FloatReactiveProperty();
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        private ActorFactoryModule _actorFactoryModule;

        private void Start()
        {
            // Ties the loop container to this component's lifetime, so whichever timer is running
            // is disposed with the GameObject.
            _compositeDisposable.AddTo(this);

            this.Bind<TapGameManager, ActorFactoryModule>()
                .Do(module =>
                {
                    _actorFactoryModule = module;
                    
                    //チュートリアル未クリアの場合は生成しない
                    if (!TutorialManager.IsCompleted) return;
                    
                    // Each restore loop checks the cap before spawning, so characters take the
                    // free room first, then red boxes, then blue boxes.
                    for (var i = 0; i < ActorFactoryModule.LocalSdActorCount; i++)
                    {
                        if (_actorFactoryModule.IsGeneratingUpToMax) break;
                        _actorFactoryModule.SpawnCharacter(true);
                    }

                    for (var i = 0; i < ActorFactoryModule.LocalTreasureRedCount; i++)
                    {
                        if (_actorFactoryModule.IsGeneratingUpToMax) break;
                        _actorFactoryModule.SpawnTreasureRedBox();
                    }

                    for (var i = 0; i < ActorFactoryModule.LocalTreasureBlueCount; i++)
                    {
                        if (_actorFactoryModule.IsGeneratingUpToMax) break;
                        _actorFactoryModule.SpawnTreasureBlueBox();
                    }

                    // Offline catch-up reads the saved value as Unix seconds. For example, 95
                    // seconds away gives (int)(95 / 10) = 9 extra characters, while a value of 0
                    // or less skips this step.
                    var time = Database.Instance.SaveData.UserGameData.StreetTimeToDouble();
                    if (0 < time)
                    {
                        var unixTime = DateTimes.UnixOriginTime.AddSeconds(time).ToLocalTime();
                        var diff = DateTime.Now.Subtract(unixTime);
                        var spawnCount = (int) (diff.TotalSeconds / SpawnNormalRatePerSecond);

                        for(var i = 0; i < spawnCount; i++)
                        {
                            if (module.IsGeneratingUpToMax) break;
                            module.SpawnCharacter(true);
                        }
                    }
                    // Refreshes the factory's stored character count once, after both the restored
                    // and the catch-up spawns.
                    module.UpdateLocalSdActorCount();
                })
                .Subscribe();

            // A BoolReactiveProperty emits its current value on subscribe, so the initial false
            // starts the normal loop right away.
            IsFeverTime
                .AsObservable()
                .Subscribe(isFever =>
                {
                    // Disposes whichever loop was running, so only one loop spawns at a time;
                    // Clear leaves the container usable for the next loop.
                    _compositeDisposable.Clear();
                    if (isFever)
                    {
                        // Shows a full bar as soon as fever starts.
                        FeverTimer.SetValueAndForceNotify(1.0f);
                        SpawnFeverFunction();
                    }
                    else
                    {
                        SpawnNormalFunction();
                    }
                })
                .AddTo(this);
        }

        private void SpawnFeverFunction()
        {
            // Ticks begin immediately and repeat every 0.1 s, and cnt / 10 turns the tick count
            // into elapsed seconds. Skipped ticks still advance this count, because the CanSpawn
            // filter comes after the count is taken.
            var disposable = Observable
                .Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(SpawnFeverRatePerSecond))
                .Select(cnt => cnt / 10f)
                .Where(_ => CanSpawn.Value)
                .TakeWhile(time => time < FeverTime)
                .DoOnCompleted(() =>
                {
                    // Reaching 10 seconds completes the stream; if CanSpawn is false at that
                    // moment, completion waits for the next allowed tick. Setting false here
                    // switches to the normal loop through the IsFeverTime subscription.
                    IsFeverTime.Value = false;
                })
                .Do(time =>
                {
                    // Gives a 1 to 0 fraction of the fever left, draining from the full start; for
                    // example, 5.5 of 10 gives 0.45.
                    FeverTimer.SetValueAndForceNotify(1 - time / FeverTime);
                    // Each allowed fever tick spawns one character and refreshes the stored count,
                    // so a full fever can add up to 100 characters.
                    _actorFactoryModule.SpawnCharacter(false);
                    _actorFactoryModule.UpdateLocalSdActorCount();
                })
                .Subscribe();
            _compositeDisposable.Add(disposable);
        }

        private void SpawnNormalFunction()
        {
            // Unlike the fever timer, Interval fires first after a full 10 seconds, and ticks
            // filtered out by CanSpawn are dropped rather than queued.
            var disposable = Observable
                .Interval(TimeSpan.FromSeconds(SpawnNormalRatePerSecond))
                .Where(_ => CanSpawn.Value)
                .Subscribe(_ =>
                {
                    _actorFactoryModule.SpawnCharacter(false);
                    _actorFactoryModule.UpdateLocalSdActorCount();
                });
            _compositeDisposable.Add(disposable);
        }
    }
}
