/*
 * Plays the hell talk through typed host commands against the game server. The tests cover
 * entering with a ticket, menu turns, buying a ticket recovery with dia, and replaying an album
 * chapter. The scenario's side of each turn is supplied by setting its return parameters and
 * sending WaitMessageCode, so each test decides the gauge changes itself. Results are checked both
 * in the client's data and in the server's reply to Post.
 */
using System.Collections.Generic;
using System.Linq;
using JALRERA.Games;
using JALRERA.Games.UI.Utages.HellTalk;
using JALRERA.Manager;
using NUnit.Framework;
using UniRx;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class HellTest : TalkFixture
    {
        /// <summary>One turn: the menu button, then what the talk's scenario leaves in its parameters and its next wait.</summary>
        private static void Turn(string button, int point, int love, params string[] choose)
        {
            WaitFor("talkMenu/" + button);
            Do("click talkMenu/" + button);
            foreach (var click in choose)
            {
                WaitFor(click);
                Do("click " + click);
            }
            // The two-second wait happens only when list items were clicked.
            if (choose.Length > 0) Wait(2);     // the list closes, then the menu choice is made
            // Sets the values the scenario hands back, then sends WaitMessageCode so the talk
            // takes them up.
            Do("param ReturnPoint " + point);
            Do("param ReturnLove " + love);
            Do("message hellTalk WaitMessageCode");
        }

        /// <summary>From Home: the hell gate, its entry paid with a ticket, until the hell talk shows.</summary>
        internal static void EnterWithATicket()
        {
            Do("click btnHell");
            // The entrance talk is moved past its wait by message before btnEntry is awaited.
            Do("message hellEntranceTalk WaitMessageCode");
            WaitFor("btnEntry");
            Wait(1);
            Do("click btnEntry");
            WaitFor("ItemDetail(Clone)/btnYes");
            // Confirming the item detail pays the entry with a ticket; end is sent after a second,
            // and the hell talk is awaited.
            Do("click ItemDetail(Clone)/btnYes");
            Wait(1);
            Do("end");
            WaitFor("HomeScene/hellTalk");
        }

        [Test]
        public void TicketEntersFourActionsMoveTheGaugesAndTheStoryIsSavedOnLeaving()
        {
            PrologueToHome();
            Do("message homeTalk PlayTutorial Finish");
            WaitFor("LoginBonusPanel(Clone)");  // the day's first login after the tutorial fills the tickets
            // money (item 7) and a present (item 11), as a mini game's takings give them
            Post("saveApis/bulkGrantItems", "game_type", "1", "GetItems", "[{\"ItemId\":7,\"GetCount\":1000},{\"ItemId\":11,\"GetCount\":1}]");
            Start("Initialize");
            StartToHome(false);
            Wait(3);
            // The day's fill leaves three tickets; entry spends one, and the server later shows
            // two.
            Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(3));

            EnterWithATicket();

            Do("command DevilMessage");
            Do("message hellTalk WaitMessageCode");
            // Points 40 + 20 = 60 show as 60 %; loves 4 + 2 = 6 also show as 60 %.
            Turn("btnQuestion", 40, 4);
            Turn("btnTalking", 20, 2);
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtPointValue") == "60 %", 15f), Is.True, "point gauge after two turns");
            Assert.That(TextOf("txtLoveValue"), Is.EqualTo("60 %"));

            // what the talk's scenario reads once the menu is chosen: the order's ID
            var orderIds = new List<int>();
            WaitFor("talkMenu/btnSpirit");
            // Each time the Spirits menu is published, this captures the largest OrderID across
            // the running scenario engines, showing whether it is already set at that moment.
            UnityEngine.Object.FindObjectOfType<TalkMenu>().SelectedMenuProperty.Where(menu => menu == TalkMenu.Menu.Spirits)
                .Subscribe(_ => orderIds.Add(UnityEngine.Object.FindObjectsOfType<Utage.AdvEngine>().Max(e => e.Param.GetParameterInt("OrderID"))));
            // Picks an order row and enters it. The order's cost comes out of the 1000 money
            // granted earlier.
            Turn("btnSpirit", 20, 2, "HellOrderListRow(Clone)", "HellOrderList(Clone)/btnEnter");
            Assert.That(PlayerLoop.RunUntil(() => Database.Instance.SaveData.BaseData.Money < 1000, 5f), Is.True, "the order paid");
            Assert.That(orderIds, Has.Count.EqualTo(1).And.All.GreaterThan(0), "the order's ID set when its menu is published");
            // The money left after the order is what the server must hold once the talk is left.
            var money = Database.Instance.SaveData.BaseData.Money;

            // A present turn follows, after which the story start appears for story 1 - 1.
            Turn("btnPresent", 20, 2, "HellPresentListRow(Clone)/btnConctents", "HellPresentDetail(Clone)/btnEnter");
            WaitFor("frameStoryStart", 20f);
            Assert.That(TextOf("hellTalk/txtStoryValue"), Is.EqualTo("1 - 1"));

            Do("click btnStoryStart");
            Do("message hellTalk WaitMessageCode");
            Assert.That(PlayerLoop.RunUntil(() => UIManager.Footer.gameObject.activeSelf, 15f), Is.True, "back home");
            // The server's copy shows scenario level 2, one of three tickets spent, and the same
            // money as the client.
            var saved = Post("userApis/getCharacterUserData");
            Assert.That(saved, Does.Contain("\"ScenarioLevel\":2"));
            Assert.That(saved, Does.Contain("\"CharaTicket\":2"));
            Assert.That(saved, Does.Contain("\"Money\":" + money));
            Assert.That(Characters.CurrentData().ScenarioLevel, Is.EqualTo(2));
        }
    
        [Test]
        public void WithNoTicketTheGateOffersRecoveryBoughtWithDiaThenEnters()
        {
            StartAfterTutorial();
            AnswerTheDaysPrompts();
            // the day's tickets spent, and the dia for one Ticket Recovery (3)
            Post("saveApis/saveUserData", "chara_ticket", "0");
            Post("saveApis/bulkGrantItems", "game_type", "1", "free_dia", "3");
            Start("Initialize");
            StartToHome(false);
            WaitForDialog("Questionnaire");     // asked again on the day's next start
            Do("click btnNo");
            Wait(3);
            Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(0));

            Do("click btnHell");
            Do("message hellEntranceTalk WaitMessageCode");
            WaitFor("btnEntry");
            Wait(1);
            Do("click btnEntry");
            // With no ticket, entry shows MissingTicket. Its item detail then warns the item is
            // missing and leads to the shop.
            WaitForDialog("MissingTicket");
            Do("click Dialog(Clone)/btnYes");
            WaitFor("ItemDetail(Clone)/btnYes");
            Assert.That(TextOf("ItemDetail(Clone)/txtHoldWarning"), Is.EqualTo("MissingItem"));
            Do("click ItemDetail(Clone)/btnYes");
            WaitFor("ItemShopDetail(Clone)/btnYes");
            Do("click ItemShopDetail(Clone)/btnYes");
            WaitForDialog("ItemShop");
            Do("click Dialog(Clone)/btnYes");
            // The purchase appears as a held count of 1 on the item's detail.
            Assert.That(PlayerLoop.RunUntil(() => TextOf("ItemDetail(Clone)/txtHoldValue") == "1", 10f), Is.True, "the recovery bought");
            Do("click ItemDetail(Clone)/btnYes");
            WaitForDialog("HellTicketRecovery");
            // Using the recovery brings the tickets back to 3 before entry is confirmed.
            Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(3));
            Do("click Dialog(Clone)/btnYes");
            WaitFor("ItemDetail(Clone)/btnYes");
            Do("click ItemDetail(Clone)/btnYes");
            Wait(1);
            Do("end");
            WaitFor("HomeScene/hellTalk");
            var saved = Post("userApis/getBaseUserData");    // the ticket entered on is spent when the talk is left
            // The three dia are all spent, while the server still counts 3 tickets.
            Assert.That(saved, Does.Contain("\"FreeDia\":0"));
            Assert.That(saved, Does.Contain("\"CharaTicket\":3"));
            Assert.That(saved, Does.Contain("{\"ItemID\":1,\"Count\":0,"));
        }

        [Test]
        public void TheAlbumsChapterReplayStepsItsEpisodes()
        {
            // character 1 past chapter 1 (scenario level 11)
            StartAfterTutorial(() => Post("saveApis/updateScenario", "character_id", "1", "scenario", "11", "UseItem", "[]"));
            AnswerTheDaysPrompts();
            FromCharacterDetail(1, "btnAlbum");
            // Waiting for the second row makes sure the list has filled before the first row is
            // tapped.
            WaitFor("CharaStoryRow(Clone)#2");
            Do("click CharaStoryRow(Clone)/btnContents#1");
            WaitFor("CharaStoryDetail(Clone)/btnAllPlay");
            Do("click CharaStoryDetail(Clone)/btnAllPlay");
            WaitFor("HomeScene/hellTalk");
            // The replay's engine is the one whose page label is HellReflection; its parameters
            // hold the chapter and episode.
            var engine = UnityEngine.Object.FindObjectsOfType<Utage.AdvEngine>().First(e => e.Page.ScenarioLabel == "HellReflection");

            Do("message hellTalk WaitMessageCode");     // the greeting's end: episode 1 plays
            WaitFor("talkReflection");
            Assert.That(engine.Param.GetParameterInt("CurrentChapter"), Is.EqualTo(1));
            Assert.That(engine.Param.GetParameterInt("CurrentEP"), Is.EqualTo(1));
            Assert.That(Shows("talkReflection/frameMenus"), Is.False, "no menu while the episode plays");
            Do("message hellTalk WaitMessageCode");     // the episode's end
            WaitFor("talkReflection/frameMenus");

            // btnNext sets episode 2 at once, and that episode's end brings the menus back again.
            Do("click btnNext");
            Assert.That(engine.Param.GetParameterInt("CurrentEP"), Is.EqualTo(2));
            Do("message hellTalk WaitMessageCode");
            WaitFor("talkReflection/frameMenus");
            // From episode 2 btnPrev can be used; back on episode 1 it is disabled.
            Assert.That(PlayerLoop.FindGameObject("btnPrev").GetComponent<UnityEngine.UI.Button>().interactable, Is.True);
            Do("click btnPrev");
            Assert.That(engine.Param.GetParameterInt("CurrentEP"), Is.EqualTo(1));
            Do("message hellTalk WaitMessageCode");
            WaitFor("talkReflection/frameMenus");
            Assert.That(PlayerLoop.FindGameObject("btnPrev").GetComponent<UnityEngine.UI.Button>().interactable, Is.False, "episode 1 is the first");

            // Closing returns to Home with the footer shown, and the saved scenario level stays
            // 11.
            Do("click btnClose");
            Assert.That(PlayerLoop.RunUntil(() => UIManager.Footer.gameObject.activeSelf && UIManager.MenuIndexProperty.Value == UIManager.Menu.Home, 10f), Is.True, "back home");
            Assert.That(Characters.CurrentData().ScenarioLevel, Is.EqualTo(11), "a replay moves no progress");
        }
}
}
