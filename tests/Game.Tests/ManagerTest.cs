/*
 * Calls the sound, ad and UI managers directly once Home is up, and checks their effects through
 * Log lines and button state.
 */
using System.Linq;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>The sound, ad and UI managers as the game's screens call them, at Home.</summary>
    public class ManagerTest : GameFixture
    {
        [Test]
        public void AStoppedTrackPlaysAgain()
        {
            StartAfterTutorial();
            Assert.That(PlayerLoop.RunUntil(() => Log.Any(l => l == "[Audio] SoundManager plays Home (loop)"), 10f), Is.True, "home music");
            SoundManager.StopBGM();
            // Marks where the log stands, so the Home track logged at startup cannot satisfy the
            // assertion and only lines after PlayBGM count.
            var before = Log.Count;
            SoundManager.PlayBGM("Home");
            Wait(1);
            Assert.That(Log.Skip(before), Has.Some.EqualTo("[Audio] SoundManager plays Home (loop)"));
        }

        [Test]
        public void AnInterstitialCompletesOnceWhetherShownOrNot()
        {
            StartAfterTutorial();
            // Google has no ad here: AppLovin's shows and is used up, then neither network has one
            var completed = 0;
            AdManager.ShowIntersAd(AdNetwork.Google, "Default", () => completed++);
            Wait(1);
            AdManager.ShowIntersAd(AdNetwork.Google, "Default", () => completed++);
            Wait(1);
            // Two calls give two completions: each callback runs once, whether an ad was shown or
            // not.
            Assert.That(completed, Is.EqualTo(2));
        }

        [Test]
        public void PickupsInARowAreUndoneByOneReset()
        {
            StartAfterTutorial();
            WaitFor("HomeScene/btnMenu");
            var menu = PlayerLoop.FindGameObject("HomeScene/btnMenu").GetComponent<Button>();
            UIManager.PickupButton("btnGacha", false);
            UIManager.PickupButton("btnSammons", false);
            // Picking up other buttons leaves the menu button disabled.
            Assert.That(menu.enabled, Is.False, "blocked while picked");
            // One reset after two pickups re-enables the menu, so the reset does not have to be
            // repeated once per pickup.
            UIManager.ResetPickupUI();
            Assert.That(menu.enabled, Is.True, "given back");
        }
    }
}
