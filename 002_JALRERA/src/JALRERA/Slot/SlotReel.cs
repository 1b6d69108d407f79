/*
 * A reel built on InfiniteScroll that scrolls a strip of pattern tiles and lands on the pattern
 * the draw asked for. It follows the machine state: Initialize builds one tile per pattern, and
 * Start reads the drawn pattern and sets a stopped reel to Rolling. Stop moves the reel to
 * TakeStop. One frame after a stop index is chosen, the reel becomes Sliding. It then keeps
 * rotating each frame until the landing index matches, snaps to a tile edge and becomes Stoped.
 * For a losing draw on the third reel pressed, the index is chosen only after the machine reports
 * the second stop. The index then steps back past any pattern already shown on two stopped reels.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JALRERA.Utility;

namespace JALRERA.Slot
{
    /// <summary>
    /// スロットのリール
    /// </summary>
    public class SlotReel : InfiniteScroll
    {
        /// <summary>
        /// 絵柄のひ一覧
        /// </summary>
        [SerializeField]
        private List<Pattern> _patterns;
        /// <summary>
        /// 一覧（初期化）したかどうか
        /// </summary>
        private bool _isPatternInited = false;

        /// <summary>
        /// リール全体のスピード
        /// </summary>
        [SerializeField] [Range(-50, 50)] private float _scrollSpeed = -40f;
        /// <summary>
        /// ストップ用のIndex
        /// </summary>
        private int _stopIndex = -1;
        /// <summary>
        /// スクロール用のリスト
        /// </summary>
        [SerializeField] private LinkedList<SlotReelPattern> _patternList = new LinkedList<SlotReelPattern>();

        /// <summary>
        /// 状態
        /// </summary>
        public enum State
        {
            /// <summary>
            /// The order of these values matters, because IsWaitStop compares their numbers.
            /// TakeStop, Sliding and Stoped all count as waiting for a stop.
            /// </summary>
            Rolling,
            TakeStop,
            Sliding,
            Stoped
        }

        /// <summary>
        /// Starts as Stoped, which lets the first MachineState.Start switch the reel to Rolling.
        /// </summary>
        public ReactiveProperty<State> StateProperty = new ReactiveProperty<State>(State.Stoped);
        
        /// <summary>
        /// マシンのコントローラーへ連絡をとる用
        /// </summary>
        [HeaderAttribute("Slot Reel Contents")]
        [SerializeField]
        private SlotMachineController _controller;
        
        /// <summary>
        /// ストップを押した順番
        /// </summary>
        private int _stopOrder = -1;
        
        private SlotMachineController Controller
        {
            // When no controller is assigned, it searches the scene and caches the result in the
            // field.
            get { return _controller ?? (_controller = FindObjectOfType<SlotMachineController>()); }
        }
        
        /// <summary>
        /// 受付停止中か？
        /// </summary>
        public bool IsWaitStop { get { return (int) StateProperty.Value >= (int) State.TakeStop; } }
        /// <summary>
        /// 止まっているかどうか
        /// </summary>
        public bool IsStoped { get { return State.Stoped == StateProperty.Value; } }

        /// <summary>
        /// 止まる絵
        /// </summary>
        public Pattern StopPattern { get; private set; }
        /// <summary>
        /// 止まった絵
        /// </summary>
        public Pattern StopedPattern { get; private set; }

        /// <summary>
        /// この位置からリールを転がす
        /// </summary>
        public Vector3 RollPosition { get { return RectTransform.anchoredPosition3D; } set { RectTransform.anchoredPosition3D = value; } }

        /// <summary>
        /// Register event
        /// </summary>
        protected override void Start()
        {
            // 設定初期化
            ScrollRect.horizontal = IsDirectionVertical == false;
            ScrollRect.vertical = IsDirectionVertical == true;
            ScrollRect.content = RectTransform;
            ItemPrototype.gameObject.SetActive(false);
            // ItemHeight comes from the prototype tile and is the unit for all the landing and
            // index math below.
            ItemHeight = ItemPrototype.rect.height;
            
            // 購読先の作成
            SubscribeMachineState();
            SubscribeLastTakeStop();
            SubscribeState();
            
            // 動作部分
            // 位置を見て一覧の位置を繰り上げる
            this.UpdateAsObservable().Where(_ => _patternList.Count > 0)
                .Where(_ => AnchoredPosition - DiffPreFramePosition + ItemHeight * 2 > 0)
                .Subscribe(_ =>
                {
                    // Once the strip has moved past two item heights, the last tile is moved to
                    // the front at ItemScale times CurrentItemNo. Tiles are set up by then, so
                    // OnUpdateSlotReelPattern leaves the moved tile's picture unchanged.
                    DiffPreFramePosition += ItemScale;
                    var item = _patternList.Last.Value;
                    _patternList.RemoveLast();
                    _patternList.AddFirst(item);
                    CurrentItemNo--;
                    var pos = ItemScale * CurrentItemNo;
                    item.RectTransForm.anchoredPosition = IsDirectionVertical ? new Vector2(0, -pos) : new Vector2(pos, 0);
                    OnUpdateSlotReelPattern(CurrentItemNo, item);
                });


            // State状態毎の動作
            this.UpdateAsObservable()
                .Select(_ => StateProperty.Value)
                .Subscribe(
                state =>
                {
                    // Runs every frame. TakeStop and Stoped have no case here, so the reel holds
                    // still in those states.
                    switch (state)
                    {
                        case State.Rolling:
                            RotateReel();
                            break;
                            
                        case State.Sliding:
                            // The index the snap below lands on (1 to the strip's length, which is index 0).
                            var landingIndex = _patterns.Count - (int) System.Math.Floor((RollPosition.y / -ItemHeight) % _patterns.Count);
                            // For example, with 10 patterns and ItemHeight 100, a y of -250 gives
                            // 2.5, which floors to 2, so the landing index is 10 - 2 = 8.
                            if (_stopIndex == landingIndex || (_stopIndex == 0 && landingIndex == _patterns.Count)) // 細かい指定を行った最後のめくれの場合
                            {
                                // This simplifies to y minus (y % -ItemHeight), which snaps toward
                                // zero onto a tile edge. For example, -250 % -100 is -50, so y
                                // becomes -200, and that still gives landing index 8.
                                RollPosition = Vector3.up * (RollPosition.y - (ItemHeight + (RollPosition.y % -ItemHeight)) + ItemHeight);
                                StateProperty.SetValueAndForceNotify(State.Stoped);
                            }
                            else
                            {
                                // Keeps spinning at full speed until the landing index reaches the
                                // chosen stop index.
                                RotateReel();
                            }
                            break;
                    }
                }
            );
        }

        /// <summary>
        /// Left empty so that the base class's per-frame logic does not run. The subscriptions made
        /// in Start drive the reel instead.
        /// </summary>
        protected override void Update()
        {
        }

        /// <summary>
        /// リールを回転
        /// </summary>
        private void RotateReel()
        {
            // The reel moves _scrollSpeed times 2.5 per frame, so the default of -40 moves it 100
            // per frame, with no frame-time scaling. Below the height of all instantiated items, y
            // wraps back to 0.
            RollPosition += Vector3.up * _scrollSpeed * 2.5f;
            if (RollPosition.y < -ItemHeight * InstantateItemCount)
            {
                var pos = RollPosition;
                pos.Set(RollPosition.x, 0, RollPosition.z);
                RollPosition = pos;
            }
        }

        /// <summary>
        /// 止める
        /// </summary>
        /// <param name="btnPushOrder">止めるSLOTの位置 index = 0 ~ 2 Auto = -1</param>
        public void Stop(int btnPushOrder)
        {
            // The press order is recorded only while Rolling, so a second press keeps the first
            // order. Either way TakeStop is sent again.
            if (StateProperty.Value == State.Rolling)
                _stopOrder = btnPushOrder;
            
            StateProperty.SetValueAndForceNotify(State.TakeStop);
        }

        /// <summary>
        /// 回転中の絵柄を更新する
        /// </summary>
        /// <param name="index">配列番号</param>
        /// <param name="pattern">スロットの絵柄</param>
        public void OnUpdateSlotReelPattern(int index, SlotReelPattern pattern)
        {
            // Tiles get their pattern only until initialization finishes. After that, recycled
            // tiles keep the pattern they already have.
            if (_isPatternInited)
            {
                return;
            }
            pattern.PatternProperty.SetValueAndForceNotify(_patterns[index]);
        }
        
        /// <summary>
        /// 現在位置のインデックスを返す
        /// </summary>
        /// <returns></returns>
        private int CurrentIndex()
        {
            // This uses Ceiling where Sliding uses Floor. With 10 patterns and ItemHeight 100, a y
            // of -250 gives 10 - 3 = 7 here against a landing of 8. At an exact edge, such as
            // -200, both give 8.
            return _patterns.Count - (int) System.Math.Ceiling((RollPosition.y / -ItemHeight) % _patterns.Count);
        }

        /// <summary>
        /// 止める位置のインデックスを返す
        /// </summary>
        /// <returns>止める位置のインデックス</returns>
        private int StopIndex()
        {
            // 現在位置からストップする。
            int current = CurrentIndex();

            switch (StopPattern)
            {
                // On a loss, the reel stops one tile before the current one, wrapping at the
                // start. With 10 patterns, a current index of 0 gives 9.
                case Pattern.Empty: return 0 < current ? current - 1 : _patterns.Count - 1;
            }

            // 今の位置からStop抽選で使われたPatternを探す
            // Outside Beginner the strip carries Gatyacoin_XL where a Medal is drawn.
            var seek = StopPattern == Pattern.Medal && !Controller.Settings.IsBegginer ? Pattern.Gatyacoin_XL : StopPattern;
            // Looks first for the last occurrence of the pattern in indices 0 to current - 1. If
            // there is none, it takes the last occurrence in the whole strip. The result is -1 if
            // the pattern is not on the strip.
            System.Func<List<Pattern>, int> FindLastItem = (l) => l.FindLastIndex(row => row == seek);
            int useIndex = FindLastItem(_patterns.GetRange(0, current));
            if (useIndex == -1)
                useIndex = FindLastItem(_patterns);
            
            return useIndex;
        }
        
        /// <summary>
        /// machine状態の購読
        /// </summary>
        private void SubscribeMachineState()
        {
            Controller.MachineStateProperty.Subscribe
            (state =>
                {
                    switch (state)
                    {
                        case MachineState.Initialize:
                            // Replaces Medal in _patterns itself, so StopIndex has to search for
                            // Gatyacoin_XL outside Beginner.
                            if(Controller.Settings.IsBegginer == false)
                                _patterns = _patterns.Select(p => p == Pattern.Medal ? Pattern.Gatyacoin_XL : p).ToList();
                            
                            // Removes the old tiles and builds one tile per pattern, laid out
                            // ItemScale apart in strip order.
                            _patternList.Clear();
                            this.RectTransform.RemoveChildrens();
                            int count = 0;
                            _patterns.ForEach(pattern =>
                            {
                                var item = Instantiate(ItemPrototype).GetComponent<SlotReelPattern>();
                                item.RectTransForm.SetParent(RectTransform, false);
                                item.name = count.ToString();
                                item.RectTransForm.anchoredPosition = IsDirectionVertical ? new Vector2(0, -ItemScale * count) : new Vector2(ItemScale * count, 0);
                                _patternList.AddLast(item);
                                item.gameObject.SetActive(true);
                                OnUpdateSlotReelPattern(count, item);
                                ++count;
                            });
                            // From here on, OnUpdateSlotReelPattern leaves tiles unchanged.
                            _isPatternInited = true;
                            break;

                        case MachineState.Start:
                            _stopOrder = -1; // 止めるボタン順リセット
                            // StopedPattern stays Empty until a stop index is chosen. Only a reel
                            // that is already Stoped is reset and set rolling.
                            StopPattern = Controller.Settings.LotterySystem.Pattern;
                            StopedPattern = Pattern.Empty;
                            
                            if (IsStoped)
                            {
                                _stopIndex = -1;
                                StateProperty.SetValueAndForceNotify(State.Rolling);
                            }
                            break;
                    }
                }
            );
        }

        private void SubscribeLastTakeStop()
        {
            var onTakeStop = StateProperty.Where(s => s == State.TakeStop);
            var onSecondStoped = Controller.MachineStateProperty.Where(ms => ms == MachineState.SeccondStoped);
            // Zip pairs each SeccondStoped with a TakeStop of this reel in arrival order, so it
            // fires when the later of the two arrives. The filter then lets through only a losing
            // draw where this reel was pressed third.
            onSecondStoped.Zip(onTakeStop, (ms, s) => new int[] {(int)ms, (int)s})
                .Where(_ => _stopOrder == 2 && StopPattern == Pattern.Empty)
                .Subscribe((_) =>
                {
                    _stopIndex = StopIndex();
                    // Steps back one tile, wrapping at the start, while the candidate pattern
                    // already appears two or more times among the stopped patterns. For example,
                    // if two reels show Sword and the candidate is Sword, the previous tile is
                    // tried.
                    while (Controller.StoppedPatterns.Count(pattern => pattern == _patterns[_stopIndex]) >= 2)
                    {
                        _stopIndex = _stopIndex > 0 ? _stopIndex - 1 : _patterns.Count - 1;
                    }

                    StopedPattern = GetStopedPattern();
                    // The switch to Sliding is delayed by one frame, so the per-frame handler sees
                    // the new stop index before sliding begins.
                    Observable.TimerFrame(1).DoOnCompleted(() => StateProperty.SetValueAndForceNotify(State.Sliding)).Subscribe();
                });
        }

        /// <summary>
        /// 止めた絵柄を返す
        /// </summary>
        /// <returns>止めた絵柄</returns>
        private Pattern GetStopedPattern()
        {
            // On a loss, the result is whatever tile sits at the stop index. Otherwise it is the
            // drawn pattern itself, so Medal is reported even where the strip shows Gatyacoin_XL.
            return StopPattern == Pattern.Empty ? _patterns[_stopIndex] : StopPattern;
        }


        private void SubscribeState()
        {
            // This filter is the complement of the one in SubscribeLastTakeStop, so each TakeStop
            // is handled by exactly one of the two subscriptions.
            StateProperty.Where(s => s == State.TakeStop)
                        .Where(_ => StopPattern != Pattern.Empty || _stopOrder != 2) // stopOrderが２かつ、負けパターンの場合以外
                        .Subscribe(state =>
                        {
                            _stopIndex = StopIndex();

                            StopedPattern = GetStopedPattern();
                            Observable.TimerFrame(1).DoOnCompleted(() => StateProperty.SetValueAndForceNotify(State.Sliding)).Subscribe();
                        });
        }
    }

}
