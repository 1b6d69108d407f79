/*
 * Drives the game through its UI from startup to Home and checks what a player meets there. The
 * first test answers the day's prompts in the order they appear, waiting for each dialog before
 * pressing its button, then opens a footer list. The second starts at the Initialize scene and
 * checks two things: the master data is loaded by the time Start shows, and reaching Home writes
 * no exception to Log.
 */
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
            // Only rows active in the hierarchy are counted, so inactive clones still alive in the
            // scene are left out of the comparison with the master's entries.
            var rows = PlayerLoop.LiveGameObjects().Where(g => g.name == "LoginBonusPanelRow(Clone)" && g.activeInHierarchy).ToList();
            Assert.That(rows.Count, Is.EqualTo(LoginBonus.Master().Count));
            // The stamp is checked on the first row found, the cell this test treats as today.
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

        [Test]
        public void StartShowsOnceTheMasterDataIsInAndHomeStartsClean()
        {
            Start("Initialize");
            WaitFor("btnYes");
            Do("click btnYes");
            WaitFor("btnStart");
            Assert.That(Characters.Master()?.Count ?? 0, Is.GreaterThan(0), "the master data is in when Start shows");
            Do("click btnStart");
            // IsDataInitialized turning true is taken as Home having loaded, with up to 60 seconds
            // allowed.
            Assert.That(PlayerLoop.RunUntil(() => SystemManager.IsDataInitialized, 60f), Is.True, "Home loaded");
            Wait(1);
            // After one more second, any log line starting with Exception fails the test, catching
            // errors thrown while Home sets itself up.
            Assert.That(Log, Has.None.StartsWith("Exception"));
        }
    }
}
