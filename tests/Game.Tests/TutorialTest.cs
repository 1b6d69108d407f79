/*
 * Walks a new player through the tutorial by sending the scenarios' PlayTutorial messages and
 * clicking what each step points at. Between steps it checks TutorialManager's index, the saved
 * data, and the "Tutorial_N" lines in the log. PrologueToHome creates the player. Step sends one
 * message, then for each named object waits for it, pauses a second, and clicks it. One test jumps
 * straight to Finish. One restarts in the middle of the gacha step. The longest goes through each
 * index in turn: HomeGacha, Gacha, Area, Summons, HomeTapGame, TapGame, HomeHell, HellGate, Hell,
 * HomeShop, Shop, HomeBattle, Battle, and then completion.
 */
using System.Linq;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class TutorialTest : TalkFixture
    {
        [Test]
        public void PrologueSavesThePlayerAndTheTutorialStepsToComplete()
        {
            // The devil differs from PrologueToHome's default "Aster", and the check on the
            // current character's Spell expects it.
            PrologueToHome("Taro", "Briar");
            Assert.That(Database.Instance.SaveData.BaseData.Name, Is.EqualTo("Taro"));
            Assert.That(Characters.CurrentRow().Spell, Is.EqualTo("Briar"));
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.HomeGacha));
            Assert.That(Log, Has.Some.EqualTo("Tutorial_1"));

            // Finish is sent with every middle step skipped. Only completion, with the home talk
            // showing within 30 seconds, is required.
            Do("message homeTalk PlayTutorial Finish");
            Assert.That(PlayerLoop.RunUntil(() => TutorialManager.IsCompleted && Shows("HomeScene/homeTalk"), 30f), Is.True, "tutorial complete");
        }
    
        /// <summary>A PlayTutorial message of the talk's scenario, then what it asks of the player.</summary>
        private static void Step(string talk, string step, params string[] clicks)
        {
            // For example, Step("homeTalk", "Next_Gacha", "btnGacha") sends "message homeTalk
            // PlayTutorial Next_Gacha" and then clicks btnGacha. With no clicks given, only the
            // message is sent.
            Do("message " + talk + " PlayTutorial " + step);
            foreach (var click in clicks)
            {
                WaitFor(click);
                Wait(1);    // as a player does, once the screen has shown and the hand points
                Do("click " + click);
            }
        }

        [Test]
        public void TheSummonStepWithNoSummonYetOpensTheSummonList()
        {
            PrologueToHome();
            Step("homeTalk", "Next_Gacha", "btnGacha");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.Gacha));
            // the player leaves before the gacha's draw: Home sends the step on to the summons, as none exists
            StartToHome(false);
            Assert.That(PlayerLoop.RunUntil(() => Log.Contains("Tutorial_5"), 10f), Is.True, "the summon step");
            Assert.That(SummonCharacters.SaveData(), Is.Empty);

            StartToHome(false);
            // The log keeps the lines from the first restart, so this second restart must bring
            // the count of "Tutorial_5" to 2.
            Assert.That(PlayerLoop.RunUntil(() => Log.Count(line => line == "Tutorial_5") == 2, 10f), Is.True, "the summon step resumed");
            WaitFor("SummonList(Clone)", 5f);
        }

        [Test]
        public void TheStepsFromTheGachaToTheBattleAdvanceToComplete()
        {
            // the slot's choices as a fresh start of the program has them (another test's casino visit set them)
            SlotScene.SelectedGrade = JALRERA.Slot.Grade.Senior;
            SlotScene.SelectedRate = default(JALRERA.Slot.Rate);
            PrologueToHome();
            Step("homeTalk", "Next_Gacha", "btnGacha");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.Gacha));
            WaitFor("HomeScene/gachaTalk");
            // This click sequence picks the pickup panel's medal button first, then the talk's own
            // medal button.
            Step("gachaTalk", "Play_Gacha", "pickupPanel/btnGachaMedal(Clone)", "gachaTalk/btnGachaMedal");
            // The draw's result may take up to 20 seconds to show.
            WaitFor("SummonDetail(Clone)/btnClose", 20f);
            Do("click SummonDetail(Clone)/btnClose");
            Wait(2);
            Step("gachaTalk", "Next_Area", "footer/btnArea");
            Assert.That(PlayerLoop.RunUntil(() => TutorialManager.CurrentIndex == TutorialManager.Index.Area, 5f), Is.True, "area step");
            Assert.That(Log, Has.Some.EqualTo("Tutorial_3"));

            Step("homeTalk", "Next_Area");
            WaitFor("AreaListRow(Clone)#1");
            Wait(1);
            Step("homeTalk", "Select_Area", "AreaListRow(Clone)#1", "AreaDetail(Clone)/btnYes", "Dialog(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => Areas.GetSaveData(1) != null, 10f), Is.True, "area 1 released");
            Wait(2);
            Step("homeTalk", "Close_Area");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("AreaList(Clone)"), 5f), Is.True, "area list closed");

            Step("homeTalk", "Next_Dispatch", "btnSammons");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.Summons));
            Step("homeTalk", "Open_Summons");
            WaitFor("SummonListRow(Clone)#1");
            Wait(1);
            Step("homeTalk", "Select_Summon", "SummonListRow(Clone)#1", "DispatchListRow(Clone)#1", "DispatchDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => SummonCharacters.SaveData().Last().IsDispatched(), 10f), Is.True, "dispatched");
            Wait(2);

            // the player comes back while the summon works, holding a Time Smooth (item 2) and a Small Devil Chance (10)
            Post("saveApis/bulkGrantItems", "game_type", "1", "GetItems", "[{\"ItemId\":2,\"GetCount\":1},{\"ItemId\":10,\"GetCount\":1}]");
            Start("Initialize");
            StartToHome(false);
            // Here the summon is already dispatched, and the log shows "Tutorial_5_1". In the
            // other test, where nothing was summoned, it shows "Tutorial_5".
            Assert.That(PlayerLoop.RunUntil(() => Log.Contains("Tutorial_5_1"), 10f), Is.True, "the summon step resumed");
            WaitFor("SummonListRow(Clone)#1");
            Wait(1);
            Step("homeTalk", "Timer_Summon", "SummonListRow(Clone)#1", "ItemDetail(Clone)/btnYes");
            // The condition also waits for the item dialog to close, so the next step does not
            // click behind it.
            Assert.That(PlayerLoop.RunUntil(() => SummonCharacters.SaveData().Last().IsWorkFinished() && !Shows("ItemDetail(Clone)"), 10f), Is.True, "hurried");
            Wait(1);
            Step("homeTalk", "Reward_Summon", "SummonListRow(Clone)/btnRewardGet#1");
            Assert.That(PlayerLoop.RunUntil(() => !SummonCharacters.SaveData().Last().IsDispatched(), 10f), Is.True, "the reward collected");
            Wait(2);
            Step("homeTalk", "Next_Home");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.HomeTapGame));

            Step("homeTalk", "Next_TapGame", "btnTapGame");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.TapGame));
            Assert.That(PlayerLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "tap game loaded");
            Wait(2);
            Step("homeTalk", "Wait_Tap");
            Step("homeTalk", "Take_Tap", "SdActor(Clone)");
            Step("homeTalk", "Push_Fever", "FeverButton", "ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => (Items.FindSaveData(ItemID.SmallDevilChance)?.Count ?? 0) == 0, 10f), Is.True, "the chance used");
            // Twelve seconds covers the ten of the fever plus two more.
            Wait(12);   // the fever's ten seconds
            Step("homeTalk", "Next_Home");
            Assert.That(PlayerLoop.RunUntil(() => !UnityEngine.SceneManagement.SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "back Home");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.HomeHell));
            Assert.That(PlayerLoop.RunUntil(() => Log.Contains("Tutorial_8"), 10f), Is.True, "the gate step");

            Step("homeTalk", "Next_Gate", "btnHell");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.HellGate));
            WaitFor("HomeScene/hellEntranceTalk");
            Step("hellEntranceTalk", "Present");    // the scenario's gift of tickets
            // After the Present step the player holds exactly 3 character tickets.
            Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(3));
            Step("hellEntranceTalk", "Push_Gate", "btnEntry", "ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => TutorialManager.CurrentIndex == TutorialManager.Index.Hell, 10f), Is.True, "entered");
            Do("end");
            WaitFor("HomeScene/hellTalk");

            // the hell talk's turns: each action the scenario points at, then what it leaves in its parameters
            Do("command DevilMessage");
            Do("message hellTalk WaitMessageCode");
            // Each turn reads "step:button:points". For example,
            // "Select_Question:talkMenu/btnQuestion:40" splits into the step, the button to click,
            // and 40 for ReturnPoint.
            foreach (var turn in new[] { "Select_Question:talkMenu/btnQuestion:40", "Select_Talk:talkMenu/btnTalking:20",
                                         "Select_Spirit:talkMenu/btnSpirit:20", "Select_Free:talkMenu/btnTalking:20" })
            {
                var cells = turn.Split(':');
                Assert.That(PlayerLoop.RunUntil(() => Shows("talkMenu/btnQuestion"), 10f), Is.True, "the menu for " + cells[0]);
                Wait(1);
                if (cells[0] == "Select_Free")
                {
                    // Before the free talk, the scenario points at the present button with nothing
                    // clicked.
                    Step("hellTalk", "Select_Present");     // points at the present button for a second
                    Wait(2);
                }
                Step("hellTalk", cells[0], cells[1]);
                if (cells[0] == "Select_Spirit")
                {
                    WaitFor("HellOrderListRow(Clone)");
                    Wait(1);
                    // The second order row must be "Tea". The test picks it and confirms.
                    Assert.That(TextOf("HellOrderListRow(Clone)/txtOrderName#2"), Is.EqualTo("Tea"));
                    Do("click HellOrderListRow(Clone)#2");  // the 100 the player can pay from the summon's reward
                    WaitFor("HellOrderList(Clone)/btnEnter");
                    Do("click HellOrderList(Clone)/btnEnter");
                    Wait(2);
                }
                Do("param ReturnPoint " + cells[2]);
                Do("param ReturnLove 2");
                // With both parameters set, WaitMessageCode moves the talk on to its next turn.
                // After the fourth turn the index must be HomeShop.
                Do("message hellTalk WaitMessageCode");
            }
            Assert.That(PlayerLoop.RunUntil(() => TutorialManager.CurrentIndex == TutorialManager.Index.HomeShop && UIManager.Footer.gameObject.activeSelf, 15f), Is.True, "the four turns used, back home");
            Assert.That(PlayerLoop.RunUntil(() => Log.Contains("Tutorial_11"), 10f), Is.True, "the shop step");

            Step("homeTalk", "Next_Shop", "footer/btnShop");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.Shop));
            WaitFor("ShopList(Clone)");
            Wait(1);
            Step("homeTalk", "Open_Shop");
            var money = Database.Instance.SaveData.BaseData.Money;
            Step("homeTalk", "Present Spirit");
            // The Present Spirit step adds exactly 2000; for example, 500 becomes 2500.
            Assert.That(Database.Instance.SaveData.BaseData.Money, Is.EqualTo(money + 2000));
            Step("homeTalk", "Next_Home");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.HomeBattle));
            Assert.That(PlayerLoop.RunUntil(() => !Shows("ShopList(Clone)"), 5f), Is.True, "shop closed");

            Step("homeTalk", "Next_BattleEntrance", "btnBattle");
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.Battle));
            Step("homeTalk", "Next_Battle");
            Assert.That(PlayerLoop.RunUntil(() => Shows("SlotMachine") && Shows("btnStart"), 30f), Is.True, "the slot");
            Wait(2);
            Step("homeTalk", "Play_Battle");
            var controller = UnityEngine.Object.FindObjectOfType<JALRERA.Slot.SlotMachineController>();
            // Each of the five spins waits for the Wait state, starts, and stops all three reels.
            // Afterwards Rotate must read 5.
            for (var spin = 0; spin < 5; spin++)
            {
                Assert.That(PlayerLoop.RunUntil(() => controller.State == JALRERA.Slot.MachineState.Wait, 10f), Is.True, "spin " + spin);
                Do("click SlotMachine/btnStart");
                Wait(1);
                Do("click btnStop1");
                Do("click btnStop2");
                Do("click btnStop3");
                Wait(2);
            }
            Assert.That(controller.Settings.Rotate, Is.EqualTo(5), "five spins");
            Wait(3);
            Step("homeTalk", "Next_Home");
            // The slot must close and the footer must return before Finish is sent.
            Assert.That(PlayerLoop.RunUntil(() => !Shows("SlotMachine") && UIManager.Footer.gameObject.activeSelf, 30f), Is.True, "the slot settled, back home");
            Step("homeTalk", "Finish");
            Assert.That(PlayerLoop.RunUntil(() => TutorialManager.IsCompleted && Shows("HomeScene/homeTalk"), 30f), Is.True, "tutorial complete");
        }
    }
}
