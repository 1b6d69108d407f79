/*
 * Starts the FrameworkTest scene and times UiTestPage against TestModel's two flags. At 2.5
 * seconds Bool1 is true, Bool2 false and no page exists. By 3.5 seconds the page sits under the
 * FrameworkTest object and the expected log line is written. Setting Bool1 false then removes the
 * page within 0.1 seconds.
 */
using NUnit.Framework;
using PrimeFramework;
using PrimeFramework.Common.Example;
using PrimeFramework.Semantic;
using UnityEngine;

namespace Game.Tests
{
    public class FrameworkDemoTest : PlayerFixture
    {
        private static UiTestPage Page => Object.FindObjectOfType<UiTestPage>();

        [Test]
        public void PageOpensOnlyOnceBothFlagsAreTrueAndQuitsWhenOneTurnsFalse()
        {
            Start("FrameworkTest");
            var model = Database<TestDatabase>.Instance.TestModel;

            Wait(2.5f);
            Assert.That(model.Bool1.Value, Is.True);
            Assert.That(model.Bool2.Value, Is.False);
            Assert.That(Page == null, "the page waits for Bool2");

            Wait(1f);
            Assert.That(Page != null, "both flags are true after about 3 s");
            Assert.That(Page.transform.parent.name, Is.EqualTo("FrameworkTest"));
            Assert.That(Log, Does.Contain("初期化"));

            model.Bool1.Value = false;
            Wait(0.1f);
            Assert.That(Page == null, "a false flag quits the page");
        }
    }
}
