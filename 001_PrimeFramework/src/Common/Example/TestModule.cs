/*
 * Example module whose OnClick pushes a game object to every current subscriber of CallEvent at
 * once.
 */
using PrimeFramework.Event;
using UnityEngine;

namespace PrimeFramework.Common.Example
{
    public class TestModule : IndependentModule
    {
        public Eventer<GameObject> CallEvent = new Eventer<GameObject>();
        public void OnClick(GameObject target) { CallEvent.Observer().OnNext(target); }
    }
}
