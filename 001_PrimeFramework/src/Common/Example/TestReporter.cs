/*
 * Example reporter that, every 1.5 seconds, gets or creates the EmptyManager's TestModule and
 * calls OnClick with its own game object.
 */
using PrimeFramework.DI;
using PrimeFramework.Event;
using UnityEngine;

namespace PrimeFramework.Common.Example
{
    public class TestReporter : MonoBehaviour, IReporter
    {
        private void Start()
        {
            // Invoke finds the method by its name string, so renaming Event breaks the loop; each
            // call schedules the next one.
            Invoke("Event", 1.5f);
        }

        private void Event()
        {
            Container.ReportAnEvent<EmptyManager, TestModule>(this, module =>
                                                                    {
                                                                        module.OnClick(gameObject);
                                                                    });

            Invoke("Event", 1.5f);
        }
    }
}
