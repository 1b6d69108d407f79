/*
 * Checks the DI Container. Bind finds or creates a manager under its root object and a module
 * under the manager. DeleteModule and DeleteManager remove them, and when there is nothing to
 * delete they report Container.MissingDeleteException through OnError. Roots for scene managers
 * die with their scene, while Database instances stay. BindTestModule returns whatever Bind
 * delivered during Subscribe, so it returns null if delivery were ever deferred.
 */
using System;
using NUnit.Framework;
using PrimeFramework.Common.Example;
using PrimeFramework.DI;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FrameworkDiTest : PlayerFixture
    {
        private static TestModule BindTestModule()
        {
            TestModule module = null;
            Container.Bind<EmptyManager, TestModule>().Subscribe(m => module = m);
            return module;
        }

        [Test]
        public void ReporterReachesTheSubscriberThroughOneBoundModule()
        {
            new GameObject("Subscriber").AddComponent<TestSubcribe>();
            new GameObject("Reporter").AddComponent<TestReporter>();

            // The Reporter's line appears between 1.4 and 1.6 seconds, and exactly once, so only
            // one subscription received it.
            Wait(1.4f);
            Assert.That(Log, Has.None.Contains("が呼ばれました"));
            Wait(0.2f);
            Assert.That(Log, Has.Exactly(1).EqualTo("Reporterが呼ばれました"));

            var manager = Object.FindObjectOfType<EmptyManager>();
            // The manager hangs under the root object that GetRootObject hands back for its type,
            // named DestroyedManager (AG).
            Assert.That(manager.transform.parent.gameObject, Is.SameAs(Container.GetRootObject(typeof(EmptyManager))));
            Assert.That(manager.transform.parent.name, Is.EqualTo("DestroyedManager (AG)"));
            var module = BindTestModule();
            Assert.That(module.transform.parent, Is.SameAs(manager.transform), "the module is a child of its manager");
            // The reporter and subscriber have already bound, so this bind returns the existing
            // module and only one instance exists.
            Assert.That(Object.FindObjectsOfType<TestModule>(), Has.Length.EqualTo(1), "a second bind hands back the same module");
        }

        [Test]
        public void DeleteRemovesWhatWasBoundAndFailsWhenNothingIsLeft()
        {
            Exception error = null;
            // The error arrives during Subscribe, so it can be checked on the very next line.
            Container.DeleteModule<EmptyManager, TestModule>().Subscribe(_ => { }, e => error = e);
            Assert.That(error, Is.TypeOf<Container.MissingDeleteException>(), "no manager yet");

            var module = BindTestModule();
            var deleted = false;
            Container.DeleteModule<EmptyManager, TestModule>().Subscribe(_ => deleted = true);
            Wait(0.1f);
            // A destroyed Unity object compares equal to null, so module reads null once the
            // deletion has run.
            Assert.That(deleted && module == null, "the module made as the manager's child is found and deleted");

            error = null;
            Container.DeleteModule<EmptyManager, TestModule>().Subscribe(_ => { }, e => error = e);
            Assert.That(error, Is.TypeOf<Container.MissingDeleteException>());

            var manager = Object.FindObjectOfType<EmptyManager>();
            // A module added to the manager's own object is found too, and deleting it removes
            // only that component.
            var onManager = manager.gameObject.AddComponent<TestModule>();
            Container.DeleteModule<EmptyManager, TestModule>().Subscribe();
            Wait(0.1f);
            Assert.That(onManager == null && manager != null, "a module on the manager's own object goes alone");
            Container.DeleteManager<EmptyManager>().Subscribe();
            Wait(0.1f);
            Assert.That(manager == null);
            error = null;
            Container.DeleteManager<EmptyManager>().Subscribe(_ => { }, e => error = e);
            // A second DeleteManager finds nothing left and fails the same way a module delete
            // does.
            Assert.That(error, Is.TypeOf<Container.MissingDeleteException>());
        }

        [Test]
        public void SceneRootDiesWithItsSceneAndIsRebuiltWhilePersistentManagersStay()
        {
            Start("FrameworkTest");
            // Awake moves a manager created in the scene under the root, and a later Bind finds
            // and uses it.
            var placed = new GameObject("Placed").AddComponent<EmptyManager>();
            Assert.That(placed.transform.parent.name, Is.EqualTo("DestroyedManager (AG)"), "Awake moves a placed manager under the root");
            Assert.That(BindTestModule().transform.parent, Is.SameAs(placed.transform), "bind finds the placed manager");
            var database = Database<TestDatabase>.Instance;
            // Database instances hang under DontDestroyedManager (AG), and Instance returns the
            // same object each time.
            Assert.That(database.transform.parent.name, Is.EqualTo("DontDestroyedManager (AG)"));
            Assert.That(Database<TestDatabase>.Instance, Is.SameAs(database));

            // Reloading the scene destroys the DestroyedManager root with the placed manager, but
            // the database survives.
            SceneManager.LoadScene("FrameworkTest");
            Wait(0.1f);
            Assert.That(placed == null, "the scene root went with the scene");
            Assert.That(database != null && Database<TestDatabase>.Instance == database);
            // Bind rebuilds the chain: the module's parent is a new manager, whose parent is a new
            // DestroyedManager root.
            var module = BindTestModule();
            Assert.That(module.transform.parent.parent.gameObject, Is.SameAs(Container.GetRootObject(typeof(EmptyManager))));
            Assert.That(module.transform.parent.parent.name, Is.EqualTo("DestroyedManager (AG)"));
        }
    }
}
