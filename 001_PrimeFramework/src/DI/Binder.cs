/*
 * Finds or creates managers and modules in a fixed hierarchy. Two shared root objects, one
 * destroyed with the scene and one kept across scene loads, hold manager objects, and each manager
 * object holds its module objects. The Automatic methods create whatever is missing and name it
 * after the type with an "(AG)" suffix. The Fetch methods only look and may return null. The roots
 * are static, so all Binder instances share them.
 */
using System;
using PrimeFramework.Event;
using UnityEngine;

namespace PrimeFramework.DI
{
    public class Binder
    {
        private const string DestroyedManagerName    = "DestroyedManager";
        private const string DontDestroyedManagerName = "DontDestroyedManager";
        /// <summary>
        /// After a scene change destroys this root, Unity's overloaded != null reports it as gone,
        /// and the next fetch creates a fresh one.
        /// </summary>
        private static GameObject _rootDestroyedGameObject;
        private static GameObject _rootDontDestroyedGameObject;

        private static bool IsDontDestroyedContainer(Type baseContainer)
        {
            // IsSubclassOf excludes the type itself, so typeof(DontDestroyedManager) gets the
            // scene root while its subclasses get the persistent root.
            return baseContainer.IsSubclassOf(typeof(DontDestroyedManager));
        }

        public GameObject AutomaticFetchRootObject(Type baseContainer)
        {
            bool isDontDestroy = IsDontDestroyedContainer(baseContainer);

            if (isDontDestroy)
            {
                if (_rootDontDestroyedGameObject != null)
                    return _rootDontDestroyedGameObject;

                _rootDontDestroyedGameObject = CreateRootGameObject(DontDestroyedManagerName);
                // Because the root persists, every manager and module parented under it persists
                // too.
                UnityEngine.Object.DontDestroyOnLoad(_rootDontDestroyedGameObject);
                return _rootDontDestroyedGameObject;
            }

            if (_rootDestroyedGameObject != null) return _rootDestroyedGameObject;

            return _rootDestroyedGameObject = CreateRootGameObject(DestroyedManagerName);
        }

        private GameObject CreateRootGameObject(string managerTag)
        {
            return new GameObject($"{managerTag} (AG)");
        }

        public TManager AutomaticFetchOfManager<TManager>() where TManager : BaseManager
        {
            // Explicit == null tests, since ?? would skip Unity's overloaded null check.
            TManager manager = AutomaticFetchRootObject(typeof(TManager)).GetComponent<TManager>();
            // GetComponentInChildren also checks the root itself and skips inactive children by
            // default.
            if (manager == null) manager = AutomaticFetchRootObject(typeof(TManager)).GetComponentInChildren<TManager>();
            // For example, the first Bind of EmptyManager creates "DestroyedManager (AG)" with
            // "EmptyManager (AG)" beneath it.
            if (manager == null) manager = AddManager<TManager>();

            return manager;
        }

        public TModuler AutomaticFetchOfModule<TModuler>(BaseManager manager) where TModuler : Component, IModular
        {
            TModuler moduler = manager.GetComponent<TModuler>();
            if (moduler == null) moduler = manager.GetComponentInChildren<TModuler>();
            // The search covers the manager's own object and the objects below it; a missing
            // module becomes a new child of the manager.
            if (moduler == null) moduler = AddModule<TModuler>(manager.gameObject);

            return moduler;
        }

        public TManager FetchOfManager<TManager>() where TManager : BaseManager
        {
            TManager manager = AutomaticFetchRootObject(typeof(TManager)).GetComponent<TManager>();
            if (manager == null) manager = AutomaticFetchRootObject(typeof(TManager)).GetComponentInChildren<TManager>();

            return manager;
        }

        public TModuler FetchOfModule<TModuler>(BaseManager manager) where TModuler : Component, IModular
        {
            TModuler moduler = manager.GetComponent<TModuler>();
            if (moduler == null) moduler = manager.GetComponentInChildren<TModuler>();

            return moduler;
        }

        private T AddManager<T>() where T : BaseManager
        {
            GameObject gameObject = new GameObject($"{typeof(T).Name} (AG)");
            // Parented before AddComponent runs the manager's Awake, which parents it to the same
            // root again.
            gameObject.transform.SetParent(AutomaticFetchRootObject(typeof(T)).transform);

            return gameObject.AddComponent<T>();
        }

        private T AddModule<T>(GameObject manager) where T : Component, IModular
        {
            GameObject gameObject = new GameObject($"{typeof(T).Name} (AG)");
            gameObject.transform.SetParent(manager.transform);

            return gameObject.AddComponent<T>();
        }
    }
}
