using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    public class StartTest : GameFixture
    {
        [Test]
        public void TitleToHomeShowsTheServersNumbers()
        {
            StartToHome();

            Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Home"));
            var saveData = Database.Instance.SaveData;
            Assert.That(TextOf("header/txtMoneyValue"), Is.EqualTo(saveData.BaseData.Money.ToString()));
        }
    }
}
