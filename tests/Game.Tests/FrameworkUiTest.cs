/*
 * Checks the UI manager's page lifecycle against prefabs listed in the scenes.json table, which is
 * loaded before each test. Open relies on Create invoking its callback before it returns, so the
 * page is usable at once. Closing, force quitting and failed creation are then checked through
 * events, the fixture's Log, and Unity's destroyed-object equality after a short wait.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using NUnit.Framework;
using PrimeFramework;
using PrimeFramework.URP;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FrameworkUiTest : PlayerFixture
    {
        [SetUp]
        public void LoadPrefabTable() => Prefabs.LoadTable(Path.Combine(AppContext.BaseDirectory, "scenes.json"));

        private static UiPage<Transform> Open(Transform parent)
        {
            UiPage<Transform> opened = null;
            Ui.Instance.Create("Ui/UiCanvas", parent, page => opened = page);
            return opened;
        }

        [Test]
        public void PageOpensFromItsPrefabAndRaisesItsEvents()
        {
            var holder = new GameObject("Holder").transform;
            var page = Open(holder);
            Assert.That(page, Is.InstanceOf<UiTestPage>());
            Assert.That(page.Key, Is.EqualTo("Ui/UiCanvas"));
            Assert.That(page.transform.parent, Is.SameAs(holder));
            Assert.That(page.name, Does.EndWith("(Ui/UiCanvasプレファブ)"));
            Assert.That(Log, Is.EqualTo(new[] { "初期化" }));
            // A second initialisation is refused: its callback must never run, and an error line
            // is logged instead.
            page.OnceInitialize("again", holder, _ => Assert.Fail("initialises once only"));
            Assert.That(Log, Does.Contain("Error: 不正な呼び出し"));

            var events = new List<string>();
            // Each handler records activeSelf when it fires. Suspended is raised while the object
            // is still active, and Resumed once it is active again.
            page.Suspended.OnEventAsObservable.Subscribe(_ => events.Add("suspended, active " + page.gameObject.activeSelf));
            page.Resumed.OnEventAsObservable.Subscribe(_ => events.Add("resumed, active " + page.gameObject.activeSelf));
            page.Closed.OnEventAsObservable.Subscribe(_ => events.Add("closed"));
            page.Suspend();
            Assert.That(page.gameObject.activeSelf, Is.False);
            page.Resume();
            // Close is not public, so it is reached through reflection on the UiPage base type.
            typeof(UiPage<Transform>).GetMethod("Close", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
            Wait(0.1f);
            // Destruction takes effect after the frame, hence the wait. A destroyed Unity object
            // compares equal to null.
            Assert.That(page == null);
            Assert.That(events, Is.EqualTo(new[] { "suspended, active True", "resumed, active True", "closed" }));

            var second = Open(holder);
            second.Closed.OnEventAsObservable.Subscribe(_ => events.Add("closed again"));
            second.ForceQuit();
            Wait(0.1f);
            // ForceQuit destroys the page without raising Closed, so events still holds three
            // entries.
            Assert.That(second == null && events.Count == 3, "force quit destroys without Closed");
        }

        [Test]
        public void PrefabWithoutAPageLogsAndLeavesNothing()
        {
            var opened = false;
            // This prefab has no UiPage component. The callback must not run, and neither a child
            // of Ui nor a leftover clone may remain.
            Ui.Instance.Create<Transform>("Ui/NoSuchPage", null, page => opened = true);
            Wait(0.1f);
            Assert.That(opened, Is.False);
            Assert.That(Log, Does.Contain("Error: UiPageを継承したクラスがプレファブにありませんでした"));
            Assert.That(Ui.Instance.transform.childCount, Is.Zero);
            Assert.That(GameObject.Find("NoSuchPage(Clone)"), Is.Null);
        }
    }
}
