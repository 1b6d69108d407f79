/*
 * Drives one wandering character in the tap game. It picks a random character look, walks in from
 * a screen side, then wanders between random center points until a tap or pointer hover raises its
 * point count to the limit. It then awards a chapter-based score through PointModule, plays the
 * text and spirit effects, waits, and runs off to one side; the object is destroyed when that exit
 * walk completes. WalkAction performs each move and its completion event chains the next walk,
 * while ActorFactoryModule.CanMoving pauses and resumes this actor's iTween motion.
 */
using System;
using System.Linq;
using Games.Scripts.TapGame.Manager;
using Games.Scripts.TapGame.Module;
using Live2D.Cubism.Rendering;
using PrimeFramework.Common.Manager;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Utilities.Texture;
using JALRERA;
using JALRERA.Games;
using JALRERA.Manager;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Games.Scripts.TapGame.Actor
{
    /// <summary>
    /// WalkAction must sit on the same object, since Initialize fetches it with GetComponent and
    /// routes every move through it.
    /// </summary>
    [RequireComponent(typeof(WalkAction))]
    public class SdActor : MonoBehaviour, ISubcriber, IPointerEnterHandler
    {
        /// <summary>
        /// One point ends the actor: the first tap or hover that counts reaches this limit and
        /// starts the scoring and exit.
        /// </summary>
        private const int MaxPoint = 1;
        
        /// <summary>
        /// Passed to WalkAction.Walk as the distance at which a walk takes its longest time, so a
        /// larger value means a faster walk. For a distance of 5, Normal (2000) takes about 2.0
        /// seconds, InSide (6000) about 0.67 and fever InSide (50000) about 0.08.
        /// </summary>
        private const int NormalWalkInverseLerp = 2000;
        private const int OutWalkInverseLerp = 12000;
        private const int InWalkInverseLerp = 6000;
        private const int FeverInWalkInverseLerp = 50000;
        private const int FeverOutWalkInverseLerp = 25000;

        private const float DestroyAnimationWaitTime = 2f;

        /// <summary>
        /// Base score per chapter, read at Chapter - 1: chapter 1 gives 100 and chapter 10 gives
        /// 3500, and only chapters 1 to 10 have an entry.
        /// </summary>
        private static readonly int[] Points = { 100, 150, 250, 350, 500, 800, 1200, 1700, 2500, 3500 };

        [SerializeField] private string _textureSpriteName = default;
        [SerializeField] private Animator _charaacterAnimator = default;
        [SerializeField] private SpiritEffectAnimation _spiritEffectAnime = default;
        [SerializeField] private CubismRenderController _renderController = default;
        [SerializeField] private SpritTextEffectAnimation _spiritTxtEffectAnime = default;

        private WalkAction _walkAction;
        private ActorFactoryModule _actorFactoryModule;
        private SelectedReportModule _selectedReportModule;
        private PointModule _pointModule;
        private SdSpawnerModule _sdSpawnerModule;

        /// <summary>
        /// Taps and hovers counted on this actor; reaching MaxPoint fires the scoring subscription
        /// in Initialize.
        /// </summary>
        private readonly IntReactiveProperty _point = new IntReactiveProperty();
        private readonly MultipleSpriter _multipleSpriter = new MultipleSpriter();
        /// <summary>
        /// Sorting order for the Live2D renderer; only values above zero are applied, so the
        /// initial 0 leaves the renderer's own order.
        /// </summary>
        public IntReactiveProperty ZSortOrder = new IntReactiveProperty(0);

        private enum WalkStyleEnum
        {
            Already,
            InSide,
            Normal,
            OutSide,
        }

        /// <summary>
        /// Set once the actor has scored; from then on the point count is no longer acted on, and
        /// the next completed walk removes the object.
        /// </summary>
        public bool IsDestroyed { get; private set; }

        private bool IsPointMax => _point.Value >= MaxPoint;

        public void Initialize(bool isAlready = false)
        {
            // The event wiring below reads _selectedReportModule straight away, so these binds
            // must have delivered their modules by the time they return.
            Container.Bind<TapGameManager, ActorFactoryModule>(this).Do(module => _actorFactoryModule = module)
                .Subscribe();
            Container.Bind<TapGameManager, PointModule>(this).Do(module => _pointModule = module).Subscribe();
            Container.Bind<EditManager, SelectedReportModule>(this).Do(module => _selectedReportModule = module)
                .Subscribe();
            Container.Bind<TapGameManager, SdSpawnerModule>(this).Do(module => _sdSpawnerModule = module)
                .Subscribe();

            //Event
            _selectedReportModule.OnTapEvent.OnEventAsObservable.Where(
                tuple => !IsPointMax && tuple.Item1.gameObject == gameObject).Subscribe(tuple => { _point.Value += 1; })
                .AddTo(this);

            // Taps on this object add a point while below the limit, as hovers do in
            // OnPointerEnter. When the count reaches MaxPoint and the actor isn't already
            // destroyed, this scores once and starts the exit.
            _point.Where(i => !IsDestroyed && IsPointMax).Subscribe(i =>
            {
                var point = Points[Characters.CurrentData().ScenarioLevelsRow().Chapter - 1];
                // The base is scaled by a random factor from 0.8 to 1.2 and truncated, so a base
                // of 250 gives a score from 200 to 300.
                point = (int) (point * UnityEngine.Random.Range(0.8f, 1.2f));
                _spiritTxtEffectAnime.Play(point);
                // The same scaled value is shown by the text effect and sent to PointModule, so
                // the display matches the added score.
                _pointModule.AddCharacterPointEventer.Observer().OnNext(point);
                Destroy();
            }).AddTo(this);

            //Walk
            _walkAction = GetComponent<WalkAction>();
            // Faces the walk direction: the X scale turns negative when the target lies to the
            // right of the start and positive otherwise, keeping its magnitude.
            _walkAction.StartEvent.OnEventAsObservable.Subscribe(tuple =>
            {
                var scaleX = tuple.Item1.x < tuple.Item2.x
                    ? Mathf.Abs(transform.localScale.x) * -1f
                    : Mathf.Abs(transform.localScale.x) * 1f;
                transform.localScale =
                    new Vector3(scaleX, transform.localScale.y, transform.localScale.z);
            });
            // Chains walks: after the exit walk of a destroyed actor the object is removed;
            // otherwise a new Normal walk starts from where this one ended, so the actor wanders
            // until it scores.
            _walkAction.CompleteEvent.OnEventAsObservable.Subscribe(o =>
            {
                if (IsDestroyed)
                {
                    Destroy(gameObject, 0.01f);
                }
                else
                {
                    Container.Bind<TapGameManager, ActorFactoryModule>(this).Do(module =>
                    {
                        Walk(WalkStyleEnum.Normal);
                    }).Subscribe();
                }
            }).AddTo(this);

            // Pauses or resumes every iTween on this object as CanMoving changes, which freezes
            // the actor while a treasure dialog or ad holds movement.
            Container.Bind<TapGameManager, ActorFactoryModule>(this).Do(module =>
            {
                module.CanMoving.AsObservable().Subscribe(canMove =>
                {
                    if (canMove)
                    {
                        iTween.Resume(gameObject);
                    }
                    else
                    {
                        iTween.Pause(gameObject);
                    }
                }).AddTo(this);
            }).Subscribe();


            ChangeRandomCharacter();
            // Actors created as already present start at a random center point; the others enter
            // from the left or right edge.
            Walk(isAlready ? WalkStyleEnum.Already : WalkStyleEnum.InSide);
            ZSortOrder.Where(zSortOrder => zSortOrder > 0).Subscribe(zSortOrder =>
            {
                _renderController.SortingOrder = zSortOrder;
            });
        }

        private void Walk(WalkStyleEnum walkStyle)
        {
            var positions =
                RandomPosition(walkStyle);
            // Fever time speeds up only entering and leaving walks; Already and Normal walks
            // always use NormalWalkInverseLerp.
            var walkLerp = _sdSpawnerModule.IsFeverTime.Value && walkStyle == WalkStyleEnum.InSide ? FeverInWalkInverseLerp :
                _sdSpawnerModule.IsFeverTime.Value && walkStyle == WalkStyleEnum.OutSide ? FeverOutWalkInverseLerp :
                walkStyle == WalkStyleEnum.InSide ? InWalkInverseLerp :
                walkStyle == WalkStyleEnum.OutSide ? OutWalkInverseLerp :
                NormalWalkInverseLerp;
            _walkAction.Walk(gameObject, positions.Item1, positions.Item2, walkLerp);
        }

        private void ChangeRandomCharacter()
        {
            var sprites = _multipleSpriter.GetSprite(_textureSpriteName);
            // The integer Random.Range excludes its upper bound, so with three sprites the
            // Character value is 1, 2 or 3.
            _charaacterAnimator.SetInteger("Character", UnityEngine.Random.Range(1, sprites.Length + 1));
            _charaacterAnimator.SetTrigger("Walk");
        }

        private Tuple<Vector3, Vector3> RandomPosition(WalkStyleEnum walkStyle)
        {
            // Both points stay at the origin unless the MoveAreaModule bind runs its callback.
            var result = new Tuple<Vector3, Vector3>(new Vector3(), new Vector3());
            Container.Bind<TapGameManager, MoveAreaModule>(this).Do(module =>
            {
                switch (walkStyle)
                {
                    // Starts at one random center point and walks to another.
                    case WalkStyleEnum.Already:
                        _charaacterAnimator.SetTrigger("Walk");
                        result = new Tuple<Vector3, Vector3>(
                            module.AreaRandomPosition(MoveAreaModule.Direction.Center),
                            module.AreaRandomPosition(MoveAreaModule.Direction.Center));
                        break;
                    // Enters from a side chosen with equal odds and ends in the center.
                    case WalkStyleEnum.InSide:
                        _charaacterAnimator.SetTrigger("Walk");
                        var leftPosition = module.AreaRandomPosition(MoveAreaModule.Direction.Left);
                        var rightPosition = module.AreaRandomPosition(MoveAreaModule.Direction.Right);
                        var centerPosition = module.AreaRandomPosition(MoveAreaModule.Direction.Center);
                        var randomValue = UnityEngine.Random.Range(0, 2) == 0;
                        result = randomValue ? new Tuple<Vector3, Vector3>(leftPosition, centerPosition)
                            : new Tuple<Vector3, Vector3>(rightPosition, centerPosition);
                        break;
                    // Starts from the current position, so the position reset in WalkAction.Walk
                    // causes no jump.
                    case WalkStyleEnum.Normal:
                        _charaacterAnimator.SetTrigger("Walk");
                        var position = transform.position;
                        var targetPosition = module.AreaRandomPosition(MoveAreaModule.Direction.Center);
                        result = new Tuple<Vector3, Vector3>(position, targetPosition);
                        break;
                    // The exit run of a scored actor, from where it stands to the left or right
                    // edge with equal odds.
                    case WalkStyleEnum.OutSide:
                        _charaacterAnimator.SetTrigger("Run");
                        var nowPosition = transform.position;
                        leftPosition = module.AreaRandomPosition(MoveAreaModule.Direction.Left);
                        rightPosition = module.AreaRandomPosition(MoveAreaModule.Direction.Right);
                        randomValue = UnityEngine.Random.Range(0, 2) == 0;
                        result = randomValue ? new Tuple<Vector3, Vector3>(nowPosition, leftPosition)
                            : new Tuple<Vector3, Vector3>(nowPosition, rightPosition);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(walkStyle), walkStyle, null);
                }
            }).Subscribe();

            return result;
        }

        private void Destroy()
        {
            // Repeated calls do nothing, so the effects and the exit run at most once.
            if (IsDestroyed)
            {
                return;
            }

            // Set before the exit walk starts so that the CompleteEvent handler removes the object
            // instead of chaining another Normal walk.
            IsDestroyed = true;
            SpawnEffect();
            // Holds the actor in place while the spirit effect plays.
            iTween.Pause(gameObject);
            var disposable = new SingleAssignmentDisposable();
            // Waits for the effect animation, then until movement is no longer blocked; the
            // subscription disposes itself after the first exit starts.
            disposable.Disposable = Observable.Timer(TimeSpan.FromSeconds(DestroyAnimationWaitTime))
                .SelectMany(l => _actorFactoryModule.CanMoving.Where(b => b)).Subscribe(unit =>
                {
                    iTween.Resume(gameObject);
                    Walk(WalkStyleEnum.OutSide);
                    disposable.Dispose();
                }).AddTo(this);
        }

        private void SpawnEffect()
        {
            SoundManager.PlaySE("EffectStoryButton", 0f);
            _charaacterAnimator.SetTrigger("Wait");
            // The effect is moved under this actor's parent and flies to the EffectTarget's local
            // position.
            _spiritEffectAnime.Play(_actorFactoryModule.EffectTarget.transform.localPosition,transform.parent);
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            if (IsDestroyed || IsPointMax)
            {
                return;
            }

            if (_point != null)
            {
                // A hover counts like a tap, so with a MaxPoint of 1 the first hover scores; the
                // scoring subscription runs during this call, before the check below.
                _point.SetValueAndForceNotify(_point.Value + 1);
            }

            if (IsPointMax)
            {
                GetComponent<BoxCollider2D>().isTrigger = false;
            }
        }
    }
}
