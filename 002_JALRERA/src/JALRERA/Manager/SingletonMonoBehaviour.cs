using UnityEngine;

namespace JALRERA.Manager
{
    /// <summary>
    /// Base of the managers that live on an object of their own scene. The first one to wake
    /// becomes the instance and is kept across scene loads; a later copy (a scene that carries
    /// the same manager again, such as Initialize after a rollback) removes its object.
    /// Unlike AutomaticallySingletonMonoBehaviour, nothing is created when none exists.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// The same object as Instance, for the subclasses' own static members.
        /// </summary>
        protected static T instance;

        /// <summary>
        /// The manager of the loaded scenes; looked up once when read before its Awake has run.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                Debug.LogWarning(typeof(T).Name + " already exists on " + instance.gameObject.name + "; the copy on " + gameObject.name + " is removed.");
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }
    }
}
