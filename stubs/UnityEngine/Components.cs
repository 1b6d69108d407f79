// Stand-in for the Unity engine: physics, animation and value types that scripts and UniRx's
// triggers name; nothing is simulated.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public class Collider : Component { }
    public class Collider2D : Behaviour { }
    public class Collision { }
    public class Collision2D { }
    public class Joint2D : Behaviour { }

    public partial class Animator : Behaviour { }

    public struct AnimatorStateInfo
    {
        private readonly string _fullPath;

        internal AnimatorStateInfo(string fullPath)
        {
            _fullPath = fullPath;
        }

        /// <summary>The state's "Layer.State" path, or its name alone.</summary>
        public bool IsName(string name) => _fullPath != null && (_fullPath == name || _fullPath.EndsWith("." + name));
    }

    public abstract class ScriptableObject : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    [Serializable]
    public struct Vector4
    {
        public float x, y, z, w;
    }

    [Serializable]
    public struct Color32
    {
        public byte r, g, b, a;
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
    }

    /// <summary>
    /// An empty curve in this stub, with no keys and no Evaluate, unlike Unity's AnimationCurve,
    /// which stores keyframes and evaluates between them.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
    }
}
