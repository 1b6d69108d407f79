/*
 * Example subscriber that, in Start, gets or creates the EmptyManager's TestModule and logs the
 * name of each game object sent through its CallEvent.
 */
using PrimeFramework.DI;
using PrimeFramework.Event;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Common.Example
{
    public class TestSubcribe : MonoBehaviour, ISubcriber
    {
        private void Start()
        {
            // The trailing Subscribe runs the binding. Bind emits a single module and completes,
            // so Do hooks CallEvent once.
            Container.Bind<EmptyManager, TestModule>(this)
                     .Do(module =>
                                  {
                                      module.CallEvent.OnEventAsObservable.Subscribe(target =>
                                                                                     {
                                                                                         Debug.Log(target.name + "が呼ばれました");
                                                                                     });
                                  })
                     .Subscribe();
        }
    }
}
