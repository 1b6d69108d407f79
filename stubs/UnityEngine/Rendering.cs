// Stand-in for the Unity engine: rendering, audio, animation and 2D physics components keep their
// state; nothing is drawn, played or simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class AudioClip : Object
    {
    }

    /// <summary>Plays nothing: it logs the clip, which "plays" from Play until Stop, or for the clip's length unless it loops.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _end;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool isPlaying => _playing && (loop || Time.time < _end);

        public void Play()
        {
            _playing = clip != null;
            if (!_playing) return;
            // a placeholder clip lasts a second
            _end = Time.time + 1f;
            Debug.Log($"[Audio] {gameObject.name} plays {clip.name}{(loop ? " (loop)" : string.Empty)}");
        }

        public void PlayDelayed(float delay) => Play();

        public void Stop() => _playing = false;
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class ParticleSystem : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public bool isTrigger { get; set; }

        public Bounds bounds => new Bounds { center = transform.position, extents = new Vector3(size.x / 2, size.y / 2, 0) };

        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.center.x - b.extents.x && point.x <= b.center.x + b.extents.x
                   && point.y >= b.center.y - b.extents.y && point.y <= b.center.y + b.extents.y;
        }
    }

    /// <summary>
    /// Keeps its parameters. With no controller asset, each layer's state machine is plain: it rests in
    /// its default state, "Normal" (the state the game's gauges wait for), and a trigger plays the state
    /// of the trigger's name for one clip, then goes back. The state behaviours the controller would
    /// carry are made on first ask, and only an animator asked for one runs its states.
    /// </summary>
    public partial class Animator
    {
        private const string DefaultState = "Normal";
        private const float ClipLength = 0.5f;
        private static readonly List<Animator> Running = new List<Animator>();

        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly List<string> _triggers = new List<string>();
        private readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        private string _state = DefaultState;
        private float _stateEnd;

        public void SetTrigger(string name)
        {
            if (!_triggers.Contains(name)) _triggers.Add(name);
        }

        public void ResetTrigger(string name) => _triggers.Remove(name);

        public void SetInteger(string name, int value) => _parameters[name] = value;

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public bool GetBool(string name) => _parameters.TryGetValue(name, out var value) && value is bool b && b;

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            var behaviour = _behaviours.OfType<T>().FirstOrDefault();
            if (behaviour != null) return behaviour;
            behaviour = (T)System.Activator.CreateInstance(typeof(T), true);
            _behaviours.Add(behaviour);
            if (!Running.Contains(this)) Running.Add(this);
            return behaviour;
        }

        /// <summary>Each frame, after Update: the animators with behaviours move on through their states.</summary>
        internal static void UpdateAll()
        {
            Running.RemoveAll(a => a == null);
            foreach (var animator in Running.ToList())
                if (animator.isActiveAndEnabled) animator.Step();
        }

        private void Step()
        {
            if (_state != DefaultState)
            {
                if (Time.time >= _stateEnd) Enter(DefaultState);
                return;
            }
            if (_triggers.Count == 0) return;
            var trigger = _triggers[0];
            _triggers.RemoveAt(0);
            _stateEnd = Time.time + ClipLength;
            Enter(trigger);
        }

        private void Enter(string state)
        {
            _state = state;
            var info = new AnimatorStateInfo("Base Layer." + state);
            foreach (var behaviour in _behaviours.ToList()) behaviour.OnStateEnter(this, info, 0);
        }
    }
}
