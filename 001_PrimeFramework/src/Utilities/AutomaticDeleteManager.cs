/*
 * Parents objects under one assigned container so they can be destroyed together.
 * DoDeleteAutomaticObjects destroys every current child after a 0.01 second delay. The container
 * field must be set in the Inspector.
 */
using UnityEngine;

namespace PrimeFramework.Utilities
{
    public class AutomaticDeleteManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _automaticDelectionGameObject;

        private void Awake()
        {
            
        }

        public void DoDeleteAutomaticObjects()
        {
            foreach (Transform child in _automaticDelectionGameObject.transform)
            {
                Destroy(child.gameObject, 0.01f);
            }
        }

        public void RegisterToAutomaticDeletion(GameObject targetGameObject)
        {
            targetGameObject.transform.SetParent(_automaticDelectionGameObject.transform);
        }
    }
}
