/*
 * Creates a message window at Home, shows one message to completion, then starts a longer one and
 * taps the arrow while it is still typing. Counting OK-sound log lines around the tap proves
 * exactly one sound, and a second later MessageValue must hold the full text.
 */
using System.Linq;
using JALRERA.Games;
using NUnit.Framework;
using UniRx;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The character message window: a message typed out, the arrow that skips to its end.</summary>
    public class MessageWindowTest : GameFixture
    {
        [Test]
        public void TheArrowSkipsTheShownMessageWithOneSound()
        {
            StartAfterTutorial();
            MessageWindow window = null;
            MessageWindow.CreateAsObservable().Subscribe(created => window = created);
            Assert.That(PlayerLoop.RunUntil(() => window != null, 5f), Is.True, "the window");
            var shown = false;
            window.ShowAsObservable("Briar", "Hi").Subscribe(_ => shown = true);
            Assert.That(PlayerLoop.RunUntil(() => shown, 5f), Is.True, "the first message shown");

            window.ShowAsObservable("Briar", "A longer second message").Subscribe();
            Wait(0.2f);
            // Counted 0.2 seconds into the longer message, before the tap.
            var sounds = Log.Count(line => line.EndsWith("plays OK"));
            Do("click MessageWindow(Clone)/btnArrow");
            Assert.That(Log.Count(line => line.EndsWith("plays OK")) - sounds, Is.EqualTo(1), "one tap, one sound");
            Wait(1);
            Assert.That(window.MessageValue, Is.EqualTo("A longer second message"), "skipped to its end");
        }
    }
}
