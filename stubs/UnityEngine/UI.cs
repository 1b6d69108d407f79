// Stand-in for UnityEngine.UI: components keep their state (text, interactable, isOn, listeners);
// nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public TextAnchor alignment { get; set; }

        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        private Graphic m_TargetGraphic;

        /// <summary>The graphic on the selectable's own object, as a prefab's button carries its image.</summary>
        public Graphic targetGraphic
        {
            get { return m_TargetGraphic ?? (m_TargetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>()); }
            set { m_TargetGraphic = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Animator animator => GetComponent<Animator>();

        /// <summary>Whether a press reaches it: active, enabled and interactable.</summary>
        public virtual bool IsInteractable() => m_Interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;

        private ToggleGroup _group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>In a group, turning one toggle on turns the others off.</summary>
        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                _group?.Toggles.Remove(this);
                _group = value;
                _group?.Toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                if (value && _group != null)
                    foreach (var other in _group.Toggles.Where(t => t != this).ToList()) other.isOn = false;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            // a toggle of a group that does not allow all off stays on when clicked again
            if (isOn && _group != null && !_group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn && t.isActiveAndEnabled);

        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
    }

    /// <summary>A selectable holding a float value that tells its listeners when it changes.</summary>
    public abstract class FloatSelectable<TEvent> : Selectable where TEvent : UnityEvent<float>, new()
    {
        [SerializeField] private float m_Value;

        public TEvent onValueChanged { get; set; } = new TEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : FloatSelectable<Slider.SliderEvent>
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }
    }

    public class Scrollbar : FloatSelectable<Scrollbar.ScrollEvent>
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public RectTransform content { get; set; }
        public Vector2 velocity { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set
            {
                normalizedPosition = new Vector2(normalizedPosition.x, value);
                onValueChanged.Invoke(normalizedPosition);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}
