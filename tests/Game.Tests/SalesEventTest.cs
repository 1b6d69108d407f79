using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The sales event's list, opened from its home banner, with the server's event data.</summary>
    public class SalesEventTest : GameFixture
    {
        [Test]
        public void BannerOpensTheEventWithItsSalesRankingOwnSalesAndRanksRewards()
        {
            StartAfterTutorial();
            AnswerTheDaysPrompts();
            Post("saveApis/updateScenario", "character_id", "1", "point", "300");
            WaitFor("HomeBannerList(Clone)/btnNext");
            Wait(1);
            Do("click btnNext");
            Do("click btnContents");
            Assert.That(PlayerLoop.RunUntil(() => Shows("CharaGraphList(Clone)") && TextOf("CharaGraphList(Clone)/txtTitle") == "Spring sales", 10f), Is.True, "the event");
            Wait(1);

            // the graph: a bar a character, from every player's sales
            Assert.That(TextOf("graphParent/CharaGraphListRow(Clone)/txtNumber"), Is.Not.Empty);

            // the ranking: first place is a character with at least this player's sales
            Do("click CharaGraphList(Clone)/Ranking");
            Assert.That(TextOf("rankingParent/CharaGraphRankingRow(Clone)/txtRank"), Is.EqualTo("1位"));
            Assert.That(TextOf("rankingParent/CharaGraphRankingRow(Clone)/txtName"), Is.Not.Empty);
            Assert.That(long.Parse(TextOf("rankingParent/CharaGraphRankingRow(Clone)/txtValue"), System.Globalization.NumberStyles.AllowThousands), Is.GreaterThanOrEqualTo(300));
            Assert.That(Shows("graphParent"), Is.False, "one tab at a time");

            // the player's own sales
            Do("click CharaGraphList(Clone)/Contribution");
            Assert.That(TextOf("contributionParent/CharaGraphUserRow(Clone)/txtName") + " " + TextOf("contributionParent/CharaGraphUserRow(Clone)/txtValue"), Is.EqualTo("Aster 300"));

            // the rewards of each rank and the day they are sent
            Do("click CharaGraphList(Clone)/Compensation");
            Assert.That(TextOf("CharaGraphCompensationRow(Clone)/txtItem"), Is.EqualTo("ソウルストーン ×100\nGacha Medal ×3"));
            Assert.That(TextOf("txtContents"), Does.Contain("2027/01/10"));
        }
    }
}
