/*
 * Loads a scene additively by name and returns true; if a scene with that name is already loaded,
 * it returns false without loading anything.
 */
using UnityEngine.SceneManagement;

namespace PrimeFramework.Utilities
{
    public static class SceneUtility
    {
        public static bool SingularLoadScene(string name)
        {
            if (SceneManager.GetSceneByName(name).isLoaded)
                return false;
            SceneManager.LoadScene(name, LoadSceneMode.Additive);
            return true;
        }
    }
}
