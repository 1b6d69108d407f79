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
            PrologueToHome("Taro", "Briar");
            Assert.That(Database.Instance.SaveData.BaseData.Name, Is.EqualTo("Taro"));
            Assert.That(Characters.CurrentRow().Spell, Is.EqualTo("Briar"));
            Assert.That(TutorialManager.CurrentIndex, Is.EqualTo(TutorialManager.Index.HomeGacha));
            Assert.That(Log, Has.Some.EqualTo("Tutorial_1"));

            Do("message homeTalk PlayTutorial Finish");
            Assert.That(PlayerLoop.RunUntil(() => TutorialManager.IsCompleted && Shows("HomeScene/homeTalk"), 30f), Is.True, "tutorial complete");
        }
    }
}
