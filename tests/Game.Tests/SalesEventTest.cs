using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The sales event's list, opened from its home banner, with the server's event data.</summary>
    public class SalesEventTest : GameFixture
    {
        [Test]
        public void BannerOpensTheEventWithItsRanksRewards()
        {
            StartAfterTutorial();
            AnswerTheDaysPrompts();
            WaitFor("HomeBannerList(Clone)/btnNext");
            Wait(1);
            Do("click btnNext");
            Do("click btnContents");
            Assert.That(PlayerLoop.RunUntil(() => Shows("CharaGraphList(Clone)") && TextOf("CharaGraphList(Clone)/txtTitle") == "Spring sales", 10f), Is.True, "the event");
            Wait(1);
            Assert.That(TextOf("CharaGraphCompensationRow(Clone)/txtItem"), Is.EqualTo("ソウルストーン ×100\nGacha Medal ×3"));
            Assert.That(TextOf("txtContents"), Does.Contain("2027/01/10"));
        }
    }
}
