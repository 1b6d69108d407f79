// Stand-in for the Unity engine: Object, GameObject and the component classes, without rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int _nextInstanceId;
        private readonly int _instanceId = ++_nextInstanceId;
        private string _name = string.Empty;
        internal bool IsDestroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID() => _instanceId;

        internal Object CloneRaw() => (Object)MemberwiseClone();

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsDestroyed;

        public override int GetHashCode() => _instanceId;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Takes effect at the end of the frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t) => PlayerLoop.ScheduleDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static void DestroyObject(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyOnLoadScene);
        }

        public static Object Instantiate(Object original) => Prefabs.Clone(original, null, false);

        public static T Instantiate<T>(T original) where T : Object => (T)Prefabs.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Prefabs.Clone(original, parent, instantiateInWorldSpace);

        /// <summary>
        /// The rotation argument is ignored in this stub and the clone keeps its own rotation,
        /// unlike Unity, which also sets the clone's rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = (T)Prefabs.Clone(original, null, false);
            var go = clone as GameObject ?? (clone as Component)?.gameObject;
            if (go != null) go.transform.position = position;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        /// <summary>Active objects of the loaded scenes only, as the engine does.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in PlayerLoop.LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.Components.Where(type.IsInstanceOfType));
            }
            return found.ToArray();
        }
    }

    /// <summary>An object in a scene, holding a Transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsAsset;
        internal Scene OwnScene;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, PlayerLoop.CreatingAssets) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            // Every object here gets a RectTransform as its first component, unlike Unity, where
            // only UI objects carry a RectTransform and others get a plain Transform.
            Components.Add(new RectTransform { GameObjectRef = this });
            if (!asset)
            {
                OwnScene = SceneManager.GetActiveScene();
                PlayerLoop.Register(this);
            }
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
            => !IsAsset && !IsDestroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Scene scene => transform.root.gameObject.OwnScene;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            PlayerLoop.RefreshActiveState(this);
        }

        internal void MoveToScene(Scene target)
        {
            OwnScene = target;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => PlayerLoop.AddComponent(this, componentType, null);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c.IsDestroyed && type.IsInstanceOfType(c));

        public Component GetComponent(string type) => Components.FirstOrDefault(c => !c.IsDestroyed && c.GetType().Name == type);

        public T[] GetComponents<T>() => Components.Where(c => !c.IsDestroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsAsset) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.Children.ToList()) CollectInChildren(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // The walk checks every ancestor whether active or not, unlike Unity, whose
            // GetComponentInParent by default returns components only from active objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Finds an active object by name or by a path of names.</summary>
        public static GameObject Find(string name) => PlayerLoop.FindGameObject(name);

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in Components.OfType<MonoBehaviour>().ToList()) PlayerLoop.CallMessage(c, methodName, value);
        }
    }

    /// <summary>Base of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject => GameObjectRef;

        public Transform transform => GameObjectRef.transform;

        public override string name
        {
            get { return GameObjectRef != null ? GameObjectRef.name : base.name; }
            set { if (GameObjectRef != null) GameObjectRef.name = value; else base.name = value; }
        }

        /// <summary>
        /// Read-only in this stub, unlike Unity, where a component's tag can also be set and writes
        /// through to its GameObject.
        /// </summary>
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (GameObjectRef != null) PlayerLoop.RefreshActiveState(GameObjectRef);
            }
        }

        public bool isActiveAndEnabled => _enabled && GameObjectRef != null && GameObjectRef.activeInHierarchy;
    }

    /// <summary>Scripts: the loop calls their messages (Awake, OnEnable, Start, Update...) by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool EnabledState;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)PlayerLoop.Invoke(this, methodName, null));

        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutine(this, routine, null);

        public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutine(this, null, routine);

        public void StopAllCoroutines() => PlayerLoop.StopCoroutine(this, null, null);

        /// <summary>Calls the named method after time seconds, while this object lives.</summary>
        public void Invoke(string methodName, float time) => PlayerLoop.ScheduleInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.ScheduleInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => PlayerLoop.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => PlayerLoop.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Position, rotation, scale and the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // World position is the parent's position plus the local offset, ignoring the parent's
            // rotation and scale, unlike Unity, which transforms the local position through them.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 eulerAngles
        {
            // World angles are the parent's and local Euler angles added component by component,
            // unlike Unity, which composes the rotations.
            get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
        }

        /// <summary>
        /// Both rotations are plain stored values, linked neither to each other nor to the Euler
        /// angles, unlike Unity, where they all describe one rotation.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        /// <summary>
        /// A root object always reports 0, and SetSiblingIndex does nothing on it, unlike Unity,
        /// where root objects keep an order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.Children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Insert(Math.Max(0, Math.Min(index, _parent.Children.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            if (_parent != null) _parent.Children.Remove(this);
            _parent = p;
            if (p != null)
            {
                p.Children.Add(this);
            }
            else if (!gameObject.IsAsset)
            {
                gameObject.MoveToScene(SceneManager.GetActiveScene());
            }
            // Only the world position is restored, unlike Unity, where worldPositionStays also
            // keeps the world rotation and scale.
            if (worldPositionStays) position = world;
            PlayerLoop.RefreshActiveState(gameObject);
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t._parent)
                if (t == p) return true;
            return false;
        }

        /// <summary>
        /// The turn is added to the Euler angles as axis times angle, unlike Unity, which applies a
        /// real rotation around the axis.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => localEulerAngles += axis * angle;

        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;

        public void Translate(Vector3 translation) => localPosition += translation;

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }

    /// <summary>The Transform of UI objects; every object here carries one.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
