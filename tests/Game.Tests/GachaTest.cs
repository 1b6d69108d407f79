/*
 * Plays the gacha screen as a player would, through typed host commands, and checks both the
 * screen and the save data. The medal test first meets the missing-medal dialog. It then restarts
 * the game so the granted medals are loaded, draws once for ten medals, and draws with dia until
 * the dia count reaches zero. The reward-movie test opens the talk's offer by message and checks
 * the medals and the flag it sets.
 */
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Utility;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class GachaTest : TalkFixture
    {
        [Test]
        public void DrawsCostTenMedalsOrThreeDiaAndShowTheServersSummon()
        {
            PrologueToHome();
            TutorialManager.CurrentIndex = TutorialManager.Index.Complete;
            Menu(UIManager.Scene.Gacha);
            WaitFor("gachaTalk/btnGachaMedal");

            Do("click btnGachaMedal");
            WaitFor("Dialog(Clone)");
            // With no medals the draw is refused with a MissingMedal dialog, which is then
            // dismissed.
            Assert.That(TextOf("Dialog(Clone)/txtTitle"), Is.EqualTo("MissingMedal"));
            Do("click Dialog(Clone)/btnYes");

            // the medals and dia a mini game earns, seen by the game at its next start
            Grant(3, 5, 10);
            Start("Initialize");
            StartToHome();
            Menu(UIManager.Scene.Gacha);
            WaitFor("gachaTalk/btnGachaMedal");
            Assert.That(Database.Instance.SaveData.BaseData.GachaTicket, Is.EqualTo(10));

            Do("click btnGachaMedal");
            WaitFor("SummonDetail(Clone)");
            // The draw saves one summoned character, shows its master name on the detail and
            // leaves 10 - 10 = 0 medals.
            Assert.That(SummonCharacters.SaveData(), Has.Count.EqualTo(1));
            Assert.That(TextOf("SummonDetail(Clone)/txtName"), Is.EqualTo(SummonCharacters.FindMaster(SummonCharacters.SaveData()[0].SummonID).Name));
            Assert.That(Database.Instance.SaveData.BaseData.GachaTicket, Is.EqualTo(0));

            Do("click SummonDetail(Clone)/btnClose");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("SummonDetail(Clone)"), 5f), Is.True, "detail closed");
            Do("click btnGachaStone");
            // The stone draw is judged first by the dia count reaching zero, then by its detail
            // opening.
            Assert.That(PlayerLoop.RunUntil(() => Database.Instance.SaveData.GetDia() == 0, 10f), Is.True, "3 dia spent");
            WaitFor("SummonDetail(Clone)");
        }

        [Test]
        public void TheRewardMovieOfferedByTheTalkGivesMedals()
        {
            PrologueToHome();
            TutorialManager.CurrentIndex = TutorialManager.Index.Complete;
            Menu(UIManager.Scene.Gacha);
            WaitFor("gachaTalk/btnGachaMedal");

            // The talk's reward offer is opened directly by message instead of by playing its
            // lines.
            Do("message gachaTalk OpenRewardDialog");
            WaitFor("Dialog(Clone)");
            Do("click Dialog(Clone)/btnYes");
            WaitFor("PresentBoxDetail(Clone)");
            // Watching the movie and closing the box leaves five medals and sets the watched flag.
            Assert.That(Database.Instance.SaveData.BaseData.GachaTicket, Is.EqualTo(5));
            Assert.That(AppConfig.IsWatchedRewardMovie, Is.True, "the talk's lines go back to the usual");

            Do("click PresentBoxDetail(Clone)/btnClose");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("PresentBoxDetail(Clone)"), 5f), Is.True, "detail closed");
        }
    }
}
