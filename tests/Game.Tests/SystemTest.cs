using System.Linq;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The system services as Home uses them: the interstitial's call count, sound switches kept across a restart.</summary>
    public class SystemTest : GameFixture
    {
        [Test]
        public void InterstitialEveryFifthCallAndSoundSwitchesKeptAcrossARestart()
        {
            // past scenario level 10, no purchase: interstitials are allowed; ten list buttons, two ads
            StartAfterTutorial(() => Post("saveApis/updateScenario", "character_id", "1", "scenario", "11"));
            Assert.That(PlayerLoop.RunUntil(() => Log.Any(l => l.Contains("[Audio] SoundManager plays Home")), 10f), Is.True, "home music");
            var before = Log.Count(l => l.StartsWith("ShowInterstitialAd: Network"));
            for (var i = 0; i < 10; i++, Wait(1.1f)) Do("click btnSammons");
            Assert.That(Log.Count(l => l.StartsWith("ShowInterstitialAd: Network")) - before, Is.EqualTo(2));
            Assert.That(Log.Count(l => l.StartsWith("[Audio] SoundManager plays OK")), Is.GreaterThanOrEqualTo(10), "a sound for each button");

            // both switches off, then the game again on this device: no music, no sounds
            Do("click HomeScene/btnMenu");
            Do("click ToggleSoundBGM/button");
            Do("click ToggleSoundSE/button");
            PlayerLoop.Reset();
            Log.Clear();
            StartToHome(false);
            Wait(3);
            Assert.That(SoundManager.IsSoundOn || SoundManager.IsBGMOn, Is.False);
            Assert.That(Log.Where(l => l.StartsWith("[Audio]")), Is.Empty);
        }
    }
}
