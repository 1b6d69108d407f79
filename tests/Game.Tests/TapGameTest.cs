using System.Linq;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UniRx;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    public class TapGameTest : GameFixture
    {
        [Test]
        public void SpiritsWalkInATapScoresAndBackSettles()
        {
            TutorialManager.CurrentIndex = TutorialManager.Index.Complete;
            StartToHome();
            // a contracted character, as the prologue leaves it: the spirits' points follow its chapter
            Database.Instance.SaveData.BaseData.CharacterId = 1;
            var saved = false;
            ApiManager.AuthAsObservable
                .SelectMany(api => api.User.SaveUserDataAsObservable())
                .SelectMany(_ => ApiManager.AuthAsObservable)
                .SelectMany(api => api.User.GetSaveDataAsObservable(Database.Instance.SaveData))
                .Subscribe(_ => { }, () => saved = true);
            Assert.That(PlayerLoop.RunUntil(() => saved, 30f), Is.True, "character saved");
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(UIManager.Scene.TapGame); // the tap game button
            Assert.That(PlayerLoop.RunUntil(() => SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "tap game loaded");
            WaitFor("SdActor(Clone)", 15f);
            var money = Database.Instance.SaveData.BaseData.Money;
            Do("click SdActor(Clone)");
            Do("wait 1");
            Assert.That(Database.Instance.SaveData.BaseData.Money, Is.GreaterThan(money));
            Do("click btnBack");
            Assert.That(PlayerLoop.RunUntil(() => !SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "back Home");
        }
    }
}
