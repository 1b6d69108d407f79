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
        public void FieldsSetDiaMoneyAndTicketsAndTheHeaderFollows()
        {
            try
            {
                StartAfterTutorial(() => AppSettings.IsDebugBuild = true);
                AnswerTheDaysPrompts();
                Do("message homeTalk WaitMessageCode");
                WaitFor("DebugButton(Clone)");
                Do("click btnDebugOpen");
                Do("type inputCredit 50");
                Do("type inputMoney 12345");
                Do("type inputGacha 9");
                Do("type inputTicket 7");
                Wait(1);
                Assert.That(TextOf("txtDiaValue") + " " + TextOf("txtMoneyValue") + " " + TextOf("txtGachaValue"), Is.EqualTo("50 12,345 9"));
                Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(3), "tickets kept to their most");
                Do("click toggleDebug");
                Assert.That(AppSettings.IsDebugBuild || Shows("DebugButton(Clone)/panelMenu"), Is.False, "the menu hidden");
            }
            finally
            {
                AppSettings.IsDebugBuild = false;
            }
        }
    }
}
