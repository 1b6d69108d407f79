/*
 * Covers the title flow: agreeing to the terms and signing in to Home, then a second start that
 * reuses the stored uid. It checks that server refusals reach subscribers as errors, and that an
 * unknown saved uid is not shown. It also covers the notice shown after refusing the terms and the
 * back key's quit prompt. PlayerLoop.Reset restarts the host in the middle of a test, and the data
 * folder is deleted only at teardown.
 */
using System;
using JALRERA.Manager;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    public class StartTest : GameFixture
    {
        [Test]
        public void TitleToHomeShowsTheServersNumbers()
        {
            StartToHome();
            var uid = Uid;
            Assert.That(TextOf("txtUserID"), Is.EqualTo("ID: " + uid));
            // The dia is granted directly on the server, so the header can show 7 only after a
            // restart loads it.
            Assert.That(Post("saveApis/bulkGrantItems", "game_type", "1", "free_dia", "7"), Does.Contain("success"));

            // a second run: the terms are remembered, the same uid signs in, the header shows the server's dia
            PlayerLoop.Reset();
            StartToHome(false);
            Assert.That(Uid, Is.EqualTo(uid));
            Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Home"));
            Assert.That(TextOf("header/txtDiaValue"), Is.EqualTo("7"));
        }

        [Test]
        public void RefusalsFromTheServerAreNotTakenForSuccess()
        {
            Start("Initialize");
            WaitFor("btnYes");
            Do("click btnYes");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtUserID").StartsWith("ID: "), 30f), Is.True, "signed in");
            var uid = Uid;

            // a LINE account that no data is linked to: the restoration is refused, the uid stays
            Exception error = null;
            // SelectMany waits for sign-in before asking for the LINE restoration. Only the error
            // callback records anything.
            ApiManager.AuthAsObservable.SelectMany(api => api.Line.LINELoginRestorationAsObservable("U0123456789"))
                .Subscribe(_ => { }, e => error = e);
            Assert.That(PlayerLoop.RunUntil(() => error != null, 10f), Is.True, "the refusal reached the caller");
            Assert.That(Uid, Is.EqualTo(uid));

            // a saved uid that the server doesn't know is not shown as signed in, and its callers hear so
            PlayerLoop.Reset();
            // The uid is stored under the token's PlayerPrefs key, so the next start tries to sign
            // in with it.
            PlayerPrefs.SetString(AuthenticationToken.UidPlayerPrefsPath, "0123456789abcdef0123456789abcdef");
            Start("Initialize");
            Wait(5f);
            Assert.That(TextOf("txtUserID"), Is.Empty);
            error = null;
            // This subscription is made after the failed start and still expects to receive the
            // error.
            ApiManager.AuthAsObservable.Subscribe(_ => { }, e => error = e);
            Assert.That(PlayerLoop.RunUntil(() => error != null, 10f), Is.True, "the sign-in's refusal reached the caller");
        }

        [Test]
        public void RefusingTheTermsShowsTheNoticeThenAsksAgain()
        {
            Start("Initialize");
            WaitFor("btnNo");
            Do("click btnNo");
            Wait(1f);
            Assert.That(TextOf("txtDetail"), Is.EqualTo("AcceptanceTermsServiceDetail"));
            Do("click btnYes");
            Wait(1f);
            Assert.That(TextOf("txtDetail"), Is.EqualTo("TermsServiceDetail"));
            Assert.That(TextOf("txtYesButton"), Is.EqualTo("Agree"));
            Assert.That(TextOf("txtUserID"), Is.Empty, "no sign-in before the terms are agreed");
        }

        [Test]
        public void TheBackKeyAsksBeforeQuitting()
        {
            StartToHome();
            Do("key Escape");
            Wait(0.5f);
            Do("click btnNo");
            Wait(0.5f);
            // After No, no quit is requested, and the second Escape brings the prompt back.
            Assert.That(PlayerLoop.QuitRequested, Is.False);
            Do("key Escape");
            Wait(0.5f);
            Do("click btnYes");
            Assert.That(PlayerLoop.QuitRequested, Is.True);
        }
    }
}
