using System.Linq;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class HomeHubTest : GameFixture
    {
        [Test]
        public void LoginBonusDailyBonusReviewThenPresentsAndAFooterList()
        {
            StartAfterTutorial();

            // the login bonus: one cell per master day, today's stamp, OK, then close
            WaitFor("LoginBonusPanel(Clone)");
            WaitForDialog("LoginBonus");
            var rows = PlayerLoop.LiveGameObjects().Where(g => g.name == "LoginBonusPanelRow(Clone)" && g.activeInHierarchy).ToList();
            Assert.That(rows.Count, Is.EqualTo(LoginBonus.Master().Count));
            Assert.That(rows[0].transform.Find("imgGet").gameObject.activeSelf, Is.True, "today's stamp");
            Do("click btnYes");
            Do("click btnClose");

            // the daily bonus refills the tickets
            WaitFor("DailyBonusPanel(Clone)");
            WaitForDialog("HellTicketRecovery");
            Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.GreaterThan(0));
            Do("click btnYes");

            // the review prompt: enjoyable, then "not now"
            WaitForDialog("Questionnaire");
            Do("click btnYes");
            WaitForDialog("ReviewRequest");
            Do("click btnNo");

            // banners, then the presents are fetched
            Assert.That(PlayerLoop.RunUntil(() => Log.Any(l => l.Contains("userApis/getPresentUserData")), 20f), Is.True, "presents fetched");

            // a footer button opens its list
            Do("click btnItem");
            WaitFor("ItemList(Clone)");
        }

        /// <summary>Runs frames until a dialog with that title shows.</summary>
        protected static void WaitForDialog(string title)
            => Assert.That(PlayerLoop.RunUntil(() => Shows("Dialog(Clone)/txtTitle") && TextOf("Dialog(Clone)/txtTitle") == title, 30f), Is.True, title + " never showed");

        /// <summary>A player past the tutorial: signed in, a character contracted on the server, then Start.</summary>
        internal static void StartAfterTutorial(System.Action beforeStart = null)
        {
            Start("Initialize");
            WaitFor("btnYes");
            Do("click btnYes");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtUserID").StartsWith("ID: "), 30f), Is.True, "signed in");
            var done = false;
            ApiManager.AuthAsObservable
                .SelectMany(api => api.User.SaveUserDataAsObservable(new BaseData { CharacterId = 1, MoneyLevel = 1, TutorialCompleted = true }))
                .Subscribe(_ => { }, e => Assert.Fail(e.Message), () => done = true);
            Assert.That(PlayerLoop.RunUntil(() => done, 10f), Is.True, "character contracted");
            TutorialManager.CurrentIndex = TutorialManager.Index.Complete;
            beforeStart?.Invoke();
            Do("click btnStart");
            Assert.That(PlayerLoop.RunUntil(() => SystemManager.IsDataInitialized, 60f), Is.True, "Home loaded");
        }
    }
}
