/*
 * Plays the casino slot end to end. StartToSlot takes a signed-in player from Home through the
 * entrance scenario's rate choice into the Slot scene. Spin presses start and the three stops,
 * then waits for the machine to return to Wait. The tests compare money, the day's spin count, the
 * cell each reel stops on and the 50-spin settlement against the lottery's drawn pattern. They
 * read SlotReel's shown cell by reflection and fix the draw by subscribing to the machine state.
 */
using System.Linq;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Slot;
using JALRERA.Utility;
using NUnit.Framework;
using UniRx;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Utage;

namespace Game.Tests
{
    public class SlotTest : GameFixture
    {
        /// <summary>
        /// This is looked up on every access, so it finds the machine after each scene load. It is
        /// null until the Slot scene holds one.
        /// </summary>
        private static SlotMachineController Controller => UnityEngine.Object.FindObjectOfType<SlotMachineController>();

        private static SaveData SaveData => Database.Instance.SaveData;

        /// <summary>
        /// A player past the tutorial picks the casino on Home, the entrance's scenario shows the
        /// rates, the player takes one and the scenario ends into the slot.
        /// </summary>
        private static void StartToSlot(long money, bool senior = false, string takings = null)
        {
            StartAfterTutorial();
            AnswerTheDaysPrompts();
            // The takings and Senior posts change only server data, so Home is entered again after
            // them to start from the changed data.
            if (takings != null || senior)
            {
                if (takings != null) Post("saveApis/bulkGrantItems", "game_type", "1", "GetItems", takings); // a mini game's takings
                if (senior) Post("saveApis/updateScenario", "character_id", "1", "scenario", "11"); // a character past level 10 opens Senior
                StartToHome(false);
            }
            // Money is set directly on the local save, and only after the optional restart.
            SaveData.BaseData.Money = money;
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(UIManager.Scene.Casino); // the casino button
            // Several AdvEngine instances can exist, so the entrance is identified by its scenario
            // label.
            Assert.That(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<AdvEngine>().Any(e => e.Page.ScenarioLabel == "ArenaEntrance"), 30f), Is.True, "entrance talk");
            var engine = UnityEngine.Object.FindObjectsOfType<AdvEngine>().First(e => e.Page.ScenarioLabel == "ArenaEntrance");
            engine.ExecuteCommand("SendMessageByName", "ArenaEntranceTalk", "WaitMessageCode"); // no code yet: Default
            Assert.That(Shows("toggleSenior"), Is.False);
            engine.ExecuteCommand("SendMessageByName", "ArenaEntranceTalk", "WaitMessageCode"); // Default: the rates show
            Assert.That(TextOf("txtBeginnerCount"), Is.EqualTo("100"));
            if (senior)
            {
                Assert.That(engine.Param.GetParameterString("MessageCode"), Is.EqualTo("Release_Senior"));
                Assert.That(Shows("toggleSenior"), Is.True);
                engine.ExecuteCommand("SendMessageByName", "ArenaEntranceTalk", "WaitMessageCode"); // the release told
            }
            Do("wait 1");
            if (senior)
            {
                Do("click toggleSenior");
                Assert.That(engine.Param.GetParameterString("MessageCode"), Is.EqualTo("Select_Senior"));
            }
            // The 100 rate is the bet each Spin costs in the tests below: money falls by 100
            // before any payout.
            Do("click btnRate100");
            Do("wait 1");
            Assert.That(engine.Param.GetParameterString("MessageCode"), Is.EqualTo("Entry"));
            // After Entry the scenario is ended by hand. The Slot scene and its machine in Wait
            // are then polled for up to 30 seconds.
            engine.EndScenario();
            Assert.That(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Slot" && Controller != null && Controller.State == MachineState.Wait, 30f), Is.True, "slot ready");
        }

        private static void Spin()
        {
            Do("click btnStart");
            // The stops are pressed only once Rolling is reached. The half-second wait lets the
            // reels turn before the first stop.
            Assert.That(PlayerLoop.RunUntil(() => Controller.State == MachineState.Rolling, 5f), Is.True, "rolling");
            Do("wait 0.5");
            Do("click btnStop1");
            Do("click btnStop2");
            Do("click btnStop3");
            Assert.That(PlayerLoop.RunUntil(() => Controller.State == MachineState.Wait, 10f), Is.True, "all stopped");
        }

        [Test]
        public void BetSpinStopPayAndFinishHome()
        {
            StartToSlot(1000);

            Spin();

            var pattern = Controller.Settings.LotterySystem.Pattern;
            var payout = Controller.Settings.PayoutSpirit;
            // With 1,000 money, a 100 bet and a payout of 0, this expects 900.
            Assert.That(SaveData.BaseData.Money, Is.EqualTo(1000 - 100 + payout));
            // The day's quota is 100 and one spin uses one.
            Assert.That(SaveData.UserGameData.SlotCount, Is.EqualTo(99));
            // The credit text is empty for no payout and grouped in thousands otherwise, so 1200
            // shows as "1,200". The drawn pattern is the failure message.
            Assert.That(TextOf("txtCredit"), Is.EqualTo(payout == 0 ? string.Empty : payout.ToString("#,0")), pattern.ToString());

            Assert.That(Shows("debugPanelPrefab"), Is.False, "no debug panel in a normal build");

            Do("click btnFinish");
            Assert.That(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 30f), Is.True, "back Home");
        }

        /// <summary>The cell a reel shows on the line.</summary>
        private static Pattern Shown(SlotReel reel)
        {
            // This reads SlotReel's private _patterns strip and calls its private CurrentIndex by
            // reflection. The index wraps by the strip length, so index 12 on a 10-cell strip
            // gives cell 2.
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var patterns = (System.Collections.Generic.List<Pattern>)typeof(SlotReel).GetField("_patterns", flags).GetValue(reel);
            var index = (int)typeof(SlotReel).GetMethod("CurrentIndex", flags).Invoke(reel, null);
            return patterns[index % patterns.Count];
        }

        [Test]
        public void AWinShowsThreeOfAKindAndPaysALossNeither()
        {
            StartToSlot(100000);
            bool sawWin = false, sawLoss = false;
            // There are at most 40 spins, and the loop ends early once both a win and a loss have
            // been seen. With 100,000 money the 100 bets never run out.
            for (var spin = 0; spin < 40 && !(sawWin && sawLoss); spin++)
            {
                var money = SaveData.BaseData.Money;
                Spin();
                var pattern = Controller.Settings.LotterySystem.Pattern;
                var shown = new[] { "Reel1", "Reel2", "Reel3" }.Select(n => Shown(UnityEngine.GameObject.Find(n).GetComponent<SlotReel>())).ToList();
                // The 100 bet is added back so that paid is the payout alone: 1,000 before and
                // 1,050 after gives 150.
                var paid = SaveData.BaseData.Money - money + 100;
                if (pattern == Pattern.Empty)
                {
                    sawLoss = true;
                    // A loss must not show the same cell on all three reels.
                    Assert.That(shown.Distinct().Count(), Is.GreaterThan(1), "a loss shows " + string.Join(",", shown));
                    Assert.That(paid, Is.Zero);
                }
                else
                {
                    sawWin = true;
                    Assert.That(shown, Is.All.EqualTo(pattern), "a win of " + pattern + " shows " + string.Join(",", shown));
                    Assert.That(paid, Is.EqualTo(Controller.Settings.PayoutSpirit));
                    // Medal and SoulStone wins pay no money, and every other win pays a positive
                    // amount. The cast gives both branches a common constraint type.
                    Assert.That(paid, pattern == Pattern.Medal || pattern == Pattern.SoulStone ? (NUnit.Framework.Constraints.IResolveConstraint)Is.Zero : Is.Positive);
                }
            }
            Assert.That(sawWin && sawLoss, Is.True);
        }
    
        [Test]
        public void BeginnersLastSpinOffersTheRewardMovieForMore()
        {
            StartToSlot(100000);
            SaveData.UserGameData.SlotCount = 1; // the day's last spin

            Spin();
            // With the quota spent, start stays disabled until the reward movie adds spins.
            Assert.That(Interactable("btnStart"), Is.False);
            WaitFor("btnYes");
            Do("click btnYes"); // watch the movie
            Assert.That(PlayerLoop.RunUntil(() => SaveData.UserGameData.SlotCount == 100, 30f), Is.True, "100 more spins");
            Do("wait 1");
            WaitFor("btnYes");
            Do("click btnYes");
            Assert.That(Interactable("btnStart"), Is.True);
            Spin();
            // The next spin uses one of the 100 refilled spins.
            Assert.That(SaveData.UserGameData.SlotCount, Is.EqualTo(99));
        }

        [Test]
        public void TooLittleMoneyLeavesOnlyFinish()
        {
            StartToSlot(100);
            while (SaveData.BaseData.Money >= 100) Spin(); // until a loss leaves less than a bet
            // Starting with exactly one bet, a win can keep money at 100 or more, which is why the
            // loop above repeats until a loss.
            Assert.That(Interactable("btnStart"), Is.False);
            Assert.That(Interactable("btnFinish"), Is.True);
        }

        [Test]
        public void SeniorAutoPlaySpinsByItselfAndSettlesEveryFifty()
        {
            StartToSlot(1000000, true, "[{\"ItemId\":4,\"GetCount\":1},{\"ItemId\":7,\"GetCount\":1000000}]");
            Assert.That(Controller.Settings.IsBegginer, Is.False);
            Do("click btnAuto");
            WaitFor("ItemDetail(Clone)/btnYes");
            Do("click ItemDetail(Clone)/btnYes");
            // Auto-play begins only after the ItemDetail dialog is confirmed.
            Assert.That(PlayerLoop.RunUntil(() => Controller.Settings.IsAuto, 10f), Is.True, "auto");
            // Up to 300 seconds are allowed for 50 automatic spins.
            Assert.That(PlayerLoop.RunUntil(() => Controller.Settings.Rotate == 50, 300f), Is.True, "50 spins by itself");
            Do("wait 5"); // the 50th stops, the settlement is sent, the ad between pauses the auto-play
            // userCheck answers with the server's saved user as JSON, which is searched here as
            // plain text.
            var saved = Post("apis/userCheck");
            Assert.That(saved, Does.Contain("\"SlotCount\":100"), "Senior leaves Beginner's quota");
            // The trailing comma keeps a longer number such as 10000000 from matching this value.
            Assert.That(saved, Does.Not.Contain("\"Money\":1000000,"), "the takings settled");
            Assert.That(Controller.Settings.IsAuto, Is.True, "resumed after the ad");
        }

        /// <summary>The lottery's draw replaced on every spin from now, as the debug panel's flags do.</summary>
        private static void Force(Pattern pattern)
            => Controller.MachineStateProperty.Where(s => s == MachineState.StartWait).Subscribe(_ => Controller.Settings.LotterySystem.SetPattern(pattern));

        [Test]
        public void ASeniorMedalStopsOnTheGachaCoin()
        {
            StartToSlot(100000, true);
            Force(Pattern.Medal); // Senior's strip carries Gatyacoin_XL for it
            Spin();
            Assert.That(new[] { "Reel1", "Reel2", "Reel3" }.Select(n => Shown(UnityEngine.GameObject.Find(n).GetComponent<SlotReel>())), Is.All.EqualTo(Pattern.Gatyacoin_XL));
            // The forced Medal win counts as one medal.
            Assert.That(Controller.Settings.Medal, Is.EqualTo(1));
        }

        [Test]
        public void AfterTheFiftySpinSettlementFinishSendsOnlyWhatCameAfter()
        {
            StartToSlot(100000, true, "[{\"ItemId\":7,\"GetCount\":100000}]");
            Force(Pattern.Empty);
            Controller.Settings.Rotate = 49; // the 50th spin next
            Spin();
            Do("wait 2"); // the 50th settles
            var settled = SaveData.BaseData.Money; // the server's answer
            Spin();
            Do("click btnFinish");
            Assert.That(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 30f), Is.True, "back Home");
            // Finish sends only what came after the settlement: settled minus one 100 bet, since
            // the forced Empty pays nothing. A settled 99,900 expects 99,800.
            Assert.That(Post("apis/userCheck"), Does.Contain("\"Money\":" + (settled - 100) + ","), "one more bet lost");
        }

        [Test]
        public void TheDebugBuildsPanelForcesTheScenesSlot()
        {
            // IsDebugBuild is static. The finally block resets it so later tests run as a normal
            // build, which BetSpinStopPayAndFinishHome checks.
            try
            {
                AppSettings.IsDebugBuild = true;
                StartToSlot(100000);
                Do("click SlotDebugPanel(Clone)/toggleBarFlag");
                Spin();
                // With the bar flag on, the draw becomes Magic.
                Assert.That(Controller.Settings.LotterySystem.Pattern, Is.EqualTo(Pattern.Magic));
            }
            finally
            {
                AppSettings.IsDebugBuild = false;
            }
        }

        /// <summary>
        /// Button.IsInteractable also takes parent CanvasGroups into account, not only the button's
        /// own interactable field.
        /// </summary>
        private static bool Interactable(string name) => PlayerLoop.FindGameObject(name).GetComponent<UnityEngine.UI.Button>().IsInteractable();
    }
}
