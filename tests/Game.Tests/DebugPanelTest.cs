/*
 * Runs the game with AppSettings.IsDebugBuild switched on and checks three debug paths. Answering
 * yes to a new player's tutorial-skip dialog still reaches the prologue's name entry. The talks
 * debug panel in Hell opens with no scenario chosen. The debug panel's fields change the values
 * shown in the header. IsDebugBuild is static, so each test clears it in finally; later tests then
 * run without the debug build even when an assertion throws.
 */
using JALRERA.Manager;
using JALRERA.Utility;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The debug panel of a debug build at Home: its fields set the player's values and the header follows.</summary>
    public class DebugPanelTest : GameFixture
    {
        [Test]
        public void ANewPlayersTutorialSkipYesGoesOnToThePrologue()
        {
            try
            {
                // Set before Start so the Initialize scene already runs as a debug build.
                AppSettings.IsDebugBuild = true;
                Start("Initialize");
                WaitFor("btnYes");
                Do("click btnYes");
                WaitFor("btnStart");
                Do("click btnStart");
                WaitForDialog("TutorialSkip");
                Do("click btnYes");
                // Data loading may take up to 60 seconds of frames; the extra two seconds let Home
                // settle before the checks.
                Assert.That(PlayerLoop.RunUntil(() => SystemManager.IsDataInitialized, 60f), Is.True, "Home loaded");
                Wait(2);
                // Skipping with yes leaves the tutorial not completed, so the prologue's name
                // input can still be reached by message.
                Assert.That(TutorialManager.IsCompleted, Is.False);
                Assert.That(Log, Has.None.StartsWith("Exception"), "Home starts");
                Do("message prologueTalk InputName");
                WaitFor("inputField");
            }
            finally
            {
                AppSettings.IsDebugBuild = false;
            }
        }

        [Test]
        public void TheTalksDebugPanelStartsInTheHellTalk()
        {
            try
            {
                StartAfterTutorial(() => AppSettings.IsDebugBuild = true);
                AnswerTheDaysPrompts();
                HellTest.EnterWithATicket();
                Wait(1);
                Assert.That(Log, Has.None.StartsWith("Exception"));
                // The start button stays disabled until a scenario is picked from the panel.
                Assert.That(PlayerLoop.FindGameObject("btnScenarioStart").GetComponent<UnityEngine.UI.Button>().interactable, Is.False, "no scenario chosen yet");
            }
            finally
            {
                AppSettings.IsDebugBuild = false;
            }
        }

        [Test]
        public void FieldsSetDiaMoneyAndTicketsAndTheHeaderFollows()
        {
            try
            {
                StartAfterTutorial(() => AppSettings.IsDebugBuild = true);
                AnswerTheDaysPrompts();
                // After WaitMessageCode reaches homeTalk, DebugButton(Clone) appears, and the
                // panel can only be opened once it exists.
                Do("message homeTalk WaitMessageCode");
                WaitFor("DebugButton(Clone)");
                Do("click btnDebugOpen");
                Do("type inputCredit 50");
                Do("type inputMoney 12345");
                Do("type inputGacha 9");
                Do("type inputTicket 7");
                Wait(1);
                // Money is shown with a thousands separator: 12345 becomes 12,345.
                Assert.That(TextOf("txtDiaValue") + " " + TextOf("txtMoneyValue") + " " + TextOf("txtGachaValue"), Is.EqualTo("50 12,345 9"));
                // Seven tickets are typed but three are stored: the ticket count is held to its
                // maximum.
                Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(3), "tickets kept to their most");
                Do("click toggleDebug");
                // Passes only if toggleDebug both cleared IsDebugBuild and hid the menu; if either
                // one is still true, it fails.
                Assert.That(AppSettings.IsDebugBuild || Shows("DebugButton(Clone)/panelMenu"), Is.False, "the menu hidden");
            }
            finally
            {
                AppSettings.IsDebugBuild = false;
            }
        }
    }
}
