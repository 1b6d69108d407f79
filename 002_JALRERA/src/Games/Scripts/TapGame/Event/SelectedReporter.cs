/*
 * Turns pointer events on this UI object into reports to SelectedReportModule under EditManager,
 * and feeds them to separate drag, tap and stroke helpers. Begin, drag, end, pointer down and
 * pointer up are reported directly. Taps and strokes are reported only when the helpers detect
 * them through their observables. Each report names Target, which is _replacedGameObject when set
 * and this object otherwise, so another object can stand as the event source. Stroke settings are
 * copied into the helper once in Start, so inspector changes after Start have no effect.
 */
using Games.Scripts.TapGame.Module;
using PrimeFramework.Common.Manager;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Games.Scripts.TapGame.Event
{
    public class SelectedReporter : MonoBehaviour, IReporter, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField]
        private GameObject _replacedGameObject;

        private readonly DragEventSystem _dragEventSystem = new DragEventSystem();
        private readonly TapEventSystem _tapEventSystem = new TapEventSystem();
        private readonly StrokeEventSystem _strokeEventSystem = new StrokeEventSystem();
        
        [SerializeField]
        private float _strokeLength = 20f;
        
        [SerializeField]
        private int _maxStrokeCount = 3;
        
        [SerializeField]
        private bool _strokeCompleteAndRestart = true;
        
        /// <summary>
        /// ドラッグ操作時に送信する対象
        /// </summary>
        private GameObject Target => _replacedGameObject == null ? gameObject : _replacedGameObject;

        // Start is called before the first frame update
        void Start()
        {
            // Must run before any drag arrives so the stroke helper uses the inspector values
            // rather than its own.
            _strokeEventSystem.StrokeLength = _strokeLength;
            _strokeEventSystem.MaxStrokeCount = _maxStrokeCount;
            _strokeEventSystem.CompleteAndRestart = _strokeCompleteAndRestart;

            // Taps are reported through OnTap, so subclasses can change what a tap sends.
            _tapEventSystem.OnTapAsObservable.Subscribe(OnTap);
            _strokeEventSystem.StrokeEvent.OnEventAsObservable.Subscribe(data =>
            {
                // Each stroke the helper emits is reported along with its data, next to the begin
                // and end reports sent from the drag handlers.
                this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnStroke(Target, data));
            });
        }

        /// <summary>
        /// One report carries both a drag start and a stroke start; the helpers are then started
        /// with this object, not Target.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            this.ReportAnEvent<EditManager, SelectedReportModule>(module =>
            {
                module.OnBeginDrag(Target, eventData);
                module.OnBeginStroke(Target, eventData);
            });

            _strokeEventSystem.BeginOnDrag(eventData, gameObject);
            _dragEventSystem.BeginOnDrag(eventData, gameObject);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnDrag(Target, eventData));
            
            _strokeEventSystem.Draging(eventData, gameObject);
            _dragEventSystem.Draging(eventData, gameObject);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // CanDrag is read before EndDrag is called on the helpers, so an end report is sent
            // only for a helper that still allows dragging.
            if (_dragEventSystem.CanDrag) this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnEndDrag(Target, eventData));
            if (_strokeEventSystem.CanDrag) this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnEndStroke(Target, eventData));

            _strokeEventSystem.EndDrag(eventData, Target);
            _dragEventSystem.EndDrag(eventData, Target);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnPointerUp(Target, eventData));

            // The tap helper decides from the down and up pair whether a tap occurred and emits
            // it.
            _tapEventSystem.OnPointerUp(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnPointerDown(Target, eventData));
            
            _tapEventSystem.OnPointerDown(eventData);
        }

        protected virtual void OnTap(TapEventSystem.TapEventData data)
        {
            this.ReportAnEvent<EditManager, SelectedReportModule>(module => module.OnTap(Target, data));
        }
    }
}
