/*
 * Drives the tap game scene from Home through three cases: spirits spawning at the sides, walking
 * in, and paying money with a rising text when tapped; a red treasure box whose movie grants a
 * devil chance and a blue box that opens at once; and a fever, bought with an item, that raises
 * the spawn rate until it ends. ToTapGame is the shared entry: it builds a player past the
 * tutorial, or reuses the saved one, then calls HomeScene's menu handler and steps the loop until
 * the scene is loaded. Module reads components off the TapGameManager object, so the tests can
 * check factory and spawner state directly.
 */
using System.Linq;
using Games.Scripts.TapGame.Actor;
using Games.Scripts.TapGame.Module;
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
        /// <summary>A player past the tutorial with a contracted character opens the tap game from Home.</summary>
        private static void ToTapGame(bool firstRun = true)
        {
            // a contracted character, as the prologue leaves it: the spirits' points follow its chapter
            if (firstRun) StartAfterTutorial();
            else StartToHome(false);
            // The handler is called directly, not through a click. The load then takes frames, so
            // the next line steps the loop for up to 30 seconds.
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(UIManager.Scene.TapGame); // the tap game button
            Assert.That(PlayerLoop.RunUntil(() => SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "tap game loaded");
        }

        /// <summary>
        /// Each call looks the object up by name again. Once the TapGame scene is unloaded, Find
        /// returns null and the call fails.
        /// </summary>
        private static T Module<T>() where T : UnityEngine.Component => UnityEngine.GameObject.Find("TapGameManager").GetComponent<T>();

        [Test]
        public void SpiritsWalkInATapScoresAndBackSettles()
        {
            ToTapGame();
            // the walk areas as the scene lays them out: the sides off either edge of the centre
            UnityEngine.GameObject.Find("leftCollider2D").transform.position = new UnityEngine.Vector3(-3, 0, 0);
            UnityEngine.GameObject.Find("rightCollider2D").transform.position = new UnityEngine.Vector3(3, 0, 0);
            // At nine seconds no spirit exists yet. The WaitFor below allows two more seconds, so
            // the first spawn is expected between about 9 and 11 seconds after loading.
            Do("wait 9");
            Assert.That(Shows("SdActor(Clone)"), Is.False, "none before the spawn timer");
            WaitFor("SdActor(Clone)", 2f);
            var spirit = PlayerLoop.FindGameObject("SdActor(Clone)").transform;
            Assert.That(System.Math.Abs(spirit.position.x), Is.GreaterThan(2.5f), "comes in from a side");
            // a walk stopped on the way completes as a finished one, with its walker
            var walked = new System.Collections.Generic.List<UnityEngine.GameObject>();
            // The subscription comes before Stop so that the completion Stop raises is caught. The
            // list must then hold exactly one entry, the stopped spirit itself.
            spirit.GetComponent<WalkAction>().CompleteEvent.OnEventAsObservable.Subscribe(walked.Add);
            spirit.GetComponent<WalkAction>().Stop();
            Assert.That(walked, Is.EqualTo(new[] { spirit.gameObject }));
            // Even after Stop, the spirit must still reach within 0.5 of x = 0 within five
            // seconds.
            Assert.That(PlayerLoop.RunUntil(() => System.Math.Abs(spirit.position.x) <= 0.5f, 5f), Is.True, "walks into the centre");

            // This snapshot is taken before the tap, so the shown text must equal the gain. For
            // example, money going from 100 to 130 must show "30".
            var money = Database.Instance.SaveData.BaseData.Money;
            Do("click SdActor(Clone)");
            // Single fails if no unparented text exists, and also if more than one does.
            var text = UnityEngine.Object.FindObjectsOfType<SpritTextEffectAnimation>().Single(t => t.transform.parent == null); // left behind by the spirit
            Assert.That(text.GetComponentInChildren<TMPro.TextMeshPro>().text, Is.EqualTo((Database.Instance.SaveData.BaseData.Money - money).ToString()));
            var y = text.transform.position.y;
            Do("wait 0.25");
            Assert.That(text.transform.position.y, Is.GreaterThan(y), "rises");
            Do("wait 1");
            // After 1.25 seconds in total, the risen text must be destroyed.
            Assert.That(UnityEngine.Object.FindObjectsOfType<SpritTextEffectAnimation>().Any(t => t.transform.parent == null), Is.False, "gone once risen");
            Assert.That(Database.Instance.SaveData.BaseData.Money, Is.GreaterThan(money));
            Do("click btnBack");
            Assert.That(PlayerLoop.RunUntil(() => !SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "back Home");
        }

        [Test]
        public void ARedBoxOffersTheMovieForADevilChanceABlueBoxOpens()
        {
            ToTapGame();
            var factory = Module<ActorFactoryModule>();
            // A missing save entry counts as 0, so a player without the item expects a count of 1
            // afterwards.
            var chances = Items.FindSaveData(ItemID.SmallDevilChance)?.Count ?? 0;
            factory.SpawnTreasureRedBox();
            Do("click TreasureActor(Clone)");
            WaitFor("btnYes");
            Do("click btnYes"); // watch the movie
            WaitFor("PresentBoxDetail(Clone)");
            Assert.That(PlayerLoop.RunUntil(() => (Items.FindSaveData(ItemID.SmallDevilChance)?.Count ?? 0) == chances + 1, 10f), Is.True, "a devil chance granted");
            Do("wait 3");
            // Three seconds after the grant, the red box must have left the factory's count.
            Assert.That(factory.CurrentTreasureRedCount, Is.Zero);

            factory.SpawnTreasureBlueBox();
            Do("click TreasureActor(Clone)");
            // A blue box needs no confirmation: its count is zero right after the click. CanMoving
            // then turns true within ten seconds, once the ad is over.
            Assert.That(factory.CurrentTreasureBlueCount, Is.Zero, "opened");
            Assert.That(PlayerLoop.RunUntil(() => factory.CanMoving.Value, 10f), Is.True, "moving after the ad");
        }

        [Test]
        public void ADevilChanceSpawnsFastForTenSeconds()
        {
            ToTapGame();
            // The item is granted on the server. The test leaves for Home and reopens the game on
            // the saved player before it uses the fever button.
            Post("saveApis/bulkGrantItems", "game_type", "1", "GetItems", "[{\"ItemId\":10,\"GetCount\":1}]");
            Do("click btnBack");
            Assert.That(PlayerLoop.RunUntil(() => !SceneManager.GetSceneByName("TapGame").isLoaded, 30f), Is.True, "back Home");
            ToTapGame(false);
            var spawner = Module<SdSpawnerModule>();
            var factory = Module<ActorFactoryModule>();
            Do("click FeverButton");
            WaitFor("ItemDetail(Clone)/btnYes");
            Do("click ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => spawner.IsFeverTime.Value, 10f), Is.True, "fever");
            // This is a snapshot at the fever's start. Two seconds later the factory must hold
            // more than five extra spirits; for example, 3 must grow to at least 9.
            var count = factory.SdActorCount;
            Do("wait 2");
            Assert.That(factory.SdActorCount, Is.GreaterThan(count + 5));
            // The fever must end within 20 seconds of the check above.
            Assert.That(PlayerLoop.RunUntil(() => !spawner.IsFeverTime.Value, 20f), Is.True, "fever over");
        }
    }
}
