using JALRERA.Manager;
using NUnit.Framework;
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
            Assert.That(Post("saveApis/bulkGrantItems", "game_type", "1", "free_dia", "7"), Does.Contain("success"));

            // a second run: the terms are remembered, the same uid signs in, the header shows the server's dia
            PlayerLoop.Reset();
            StartToHome(false);
            Assert.That(Uid, Is.EqualTo(uid));
            Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Home"));
            Assert.That(TextOf("header/txtDiaValue"), Is.EqualTo("7"));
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
            Assert.That(PlayerLoop.QuitRequested, Is.False);
            Do("key Escape");
            Wait(0.5f);
            Do("click btnYes");
            Assert.That(PlayerLoop.QuitRequested, Is.True);
        }
    }
}
