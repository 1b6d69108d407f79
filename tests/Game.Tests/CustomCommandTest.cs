/*
 * Drives the Home scene's story engine through its custom commands and checks the page and
 * parameters each one leaves behind. HomeEngine plays the prologue through to Home, takes the
 * engine of the active scene, and writes DevilName and PlayerName into its parameters. The three
 * tests then call ExecuteCommand with positional string arguments and read engine.Page and
 * engine.Param. Most checks run straight after the command returns; only DevilMessage gets one
 * PlayerLoop.Step, for the model it puts on stage.
 */
using System.Linq;
using JALRERA.Games;
using NUnit.Framework;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;
using Utage;

namespace Game.Tests
{
    public class CustomCommandTest : TalkFixture
    {
        /// <summary>Home's story engine, with the player's devil named as the prologue leaves it.</summary>
        private static AdvEngine HomeEngine()
        {
            PrologueToHome("Taro", "Briar");
            var engines = UnityEngine.Object.FindObjectsOfType<AdvEngine>();
            // FindObjectsOfType can also return engines from other loaded scenes, so the active
            // scene's engine is preferred; First throws if no engine exists at all.
            var engine = engines.FirstOrDefault(e => e.gameObject.scene == SceneManager.GetActiveScene()) ?? engines.First();
            // Commands read these names: TalkSelection jumps to Talkings_Briar, and the answer's
            // <param=PlayerName> tag expands to Taro.
            engine.Param.SetParameterString("DevilName", "Briar");
            engine.Param.SetParameterString("PlayerName", "Taro");
            return engine;
        }

        [Test]
        public void DevilMessageShowsTheDevilSpeakingAndTheTutorialItsLittleDevil()
        {
            var engine = HomeEngine();
            // The message text is the eighth argument; the six empty strings only fill the
            // positions before it.
            engine.ExecuteCommand("DevilMessage", "", "", "", "", "", "", "Welcome back");
            // One frame gives the command time to put the devil model on stage, and input is
            // handed back only once the model is there.
            PlayerLoop.Step();
            // The speaker name is the current character row's Spell, which is also the name of the
            // model's child object under the engine.
            Assert.That(engine.Page.CharacterName, Is.EqualTo(Characters.CurrentRow().Spell));
            Assert.That(engine.Page.TextData, Is.EqualTo("Welcome back"));
            Assert.That(engine.transform.Find(Characters.CurrentRow().Spell), Is.Not.Null, "the devil on stage");
            Assert.That(engine.UiManager.IsInputTrigCustom, Is.True, "input handed back once the model is there");

            // Changing DevilName changes which little devil the tutorial command shows: with
            // Nayuta it is Lapis_Home.
            engine.Param.SetParameterString("DevilName", "Nayuta");
            engine.ExecuteCommand("LittleDevilMessagesTutorial", "", "", "", "", "", "", "Over here");
            Assert.That(engine.Page.CharacterName, Is.EqualTo("Lapis_Home"));
            Assert.That(engine.transform.Find("Lapis_Home"), Is.Not.Null, "Nayuta's little devil on stage");
        }

        [Test]
        public void TalkSelectionDrawsAnUnusedTopicStoresItAndReturnsUntilThreeAreChosen()
        {
            var engine = HomeEngine();
            // Preset state: topic 1 is already taken in Selection1 and the counter stands at 2, so
            // a draw over 1..2 can only give 2.
            engine.Param.SetParameterInt("TalkSelectionsTbl[Selection1].Index", 1);
            engine.Param.SetParameterInt("TalkSelectionsCounter", 2);

            // Arguments are a label prefix and an inclusive range, so drawing 2 jumps to Talk_2.
            engine.ExecuteCommand("TalkSelectionLottery", "Talk", "1", "2");
            Assert.That(engine.Page.ScenarioLabel, Is.EqualTo("Talk_2"));
            // The drawn index is stored in the slot for the current counter, which is Selection2,
            // and the counter moves on. With fewer than three topics chosen, the command jumps
            // back to Talkings_<DevilName>.
            engine.ExecuteCommand("TalkSelection", "Cats", "Like cats?", "5");
            Assert.That(engine.Param.GetParameterInt("TalkSelectionsTbl[Selection2].Index"), Is.EqualTo(2));
            Assert.That(engine.Page.ScenarioLabel, Is.EqualTo("Talkings_Briar"));

            // With 1 and 2 used, 3 is the only topic left in 1..3, and the draw is kept in Rand.
            engine.ExecuteCommand("TalkSelectionLottery", "Talk", "1", "3");
            Assert.That(engine.Param.GetParameterInt("Rand"), Is.EqualTo(3));
            // The point is the third argument and the answer the eighth. Motion is filled in the
            // slot even though no argument here gives it.
            engine.ExecuteCommand("TalkSelection", "Dogs", "Like dogs?", "7", "", "", "", "Yes, <param=PlayerName>!");
            Assert.That(engine.Param.GetParameterInt("TalkSelectionsTbl[Selection3].Index"), Is.EqualTo(3));
            Assert.That(engine.Param.GetParameterInt("TalkSelectionsTbl[Selection3].Point"), Is.EqualTo(7));
            Assert.That(engine.Param.GetParameterString("TalkSelectionsTbl[Selection3].Motion"), Is.EqualTo("Pose_Sit1"));
            Assert.That(engine.Param.GetParameterString("TalkSelectionsTbl[Selection3].Answer"), Is.EqualTo("Yes, Taro!"));
            // The counter goes from 3 to 4 with the third topic stored, so the jump goes to
            // TalkSelectFinish_Briar instead of Talkings.
            Assert.That(engine.Param.GetParameterInt("TalkSelectionsCounter"), Is.EqualTo(4));
            Assert.That(engine.Page.ScenarioLabel, Is.EqualTo("TalkSelectFinish_Briar"));
        }

        [Test]
        public void WaitJumpJumpsWhenItsConditionHoldsAndQuestionLotteryNeverRepeatsALabel()
        {
            var engine = HomeEngine();
            var label = engine.Page.ScenarioLabel;
            // The condition is read against the engine parameters; Flag was never set, reads as 0,
            // and the label stays unchanged.
            engine.ExecuteCommand("WaitJump", "*Next", "Flag==1");
            Assert.That(engine.Page.ScenarioLabel, Is.EqualTo(label), "no jump while Flag is 0");
            engine.Param.SetParameterInt("Flag", 1);
            engine.ExecuteCommand("WaitJump", "*Next", "Flag==1");
            // The leading asterisk of *Next is not part of the resulting ScenarioLabel.
            Assert.That(engine.Page.ScenarioLabel, Is.EqualTo("Next"));

            // Four draws over only two labels; since a label never repeats, the draws have to
            // alternate, for example Q_1,Q_2,Q_1,Q_2.
            var labels = Enumerable.Range(0, 4).Select(_ => { engine.ExecuteCommand("QuestionLottery", "Q", "1", "2"); return engine.Page.ScenarioLabel; }).ToList();
            Assert.That(labels, Is.All.AnyOf("Q_1", "Q_2"));
            // Zip pairs each label with the next one, so any two equal neighbours fail, and the
            // message prints the whole sequence.
            Assert.That(labels.Zip(labels.Skip(1), (a, b) => a != b), Is.All.True, string.Join(",", labels));
        }
    }
}
