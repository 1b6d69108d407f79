using System.Linq;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class SummonTest : GameFixture
    {
        [Test]
        public void OwnedSummonsAreListedAndAnIdleOneIsDispatched()
        {
            // two free draws from the gacha endpoint, as the game's gacha sends them, and the free first area
            AreaTest.StartToHomeWith(0, 0, () => { Post("saveApis/getGachaApi", "gacha_type", "3"); Post("saveApis/getGachaApi", "gacha_type", "3"); Post("areaApis/buyArea", "area_id", "1"); });
            // the home menu's summon button, as its onClick calls the scene
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(UIManager.Scene.Sammons);
            // the draws are the server's random picks: the same summon twice raises its level instead
            var owned = SummonCharacters.SaveData().Count;
            WaitFor("SummonListRow(Clone)/txtName#" + owned);
            Assert.That(Shows("SummonListRow(Clone)#" + (owned + 1)), Is.False, "only the drawn summons");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("SummonListRow(Clone)/dispatchCondition/txtAreaName#1") == "Waiting", 5f), Is.True, "an idle summon waits");
            Wait(1);

            Do("click SummonListRow(Clone)#1");
            WaitFor("DispatchListRow(Clone)#1");
            Wait(1);
            Do("click DispatchListRow(Clone)#1");
            WaitFor("DispatchDetail(Clone)/btnYes");
            Assert.That(TextOf("DispatchDetail(Clone)/txtAreaName"), Is.EqualTo("Market Street"));
            Assert.That(TextOf("DispatchDetail(Clone)/txtBaseReward"), Is.EqualTo("100"));
            Do("click DispatchDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => SummonCharacters.SaveData().Count(s => !s.DispatchData().IsEmpty()) == 1, 10f), Is.True, "dispatched on the server");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("SummonListRow(Clone)/dispatchCondition/txtAreaName#1") == "Market Street", 5f), Is.True, "the row shows its area");
        }
        [Test]
        public void ARunningDispatchIsHurriedWithTimeSmoothAndCollected()
        {
            // a drawn summon working in the free first area (30 minutes: one Time Smooth), two items held
            AreaTest.StartToHomeWith(0, 0, () =>
            {
                Post("areaApis/buyArea", "area_id", "1");
                Post("saveApis/saveUserItemData", "item_id", "2", "use_flg", "1", "buy_type", "3", "value", "2");
                Post("areaApis/summonDispatch", "Dispatch", "[{\"AreaId\":1,\"SummonId\":" + Post("saveApis/getGachaApi", "gacha_type", "3").Split(new[] { "\"SummonID\":" }, 2, System.StringSplitOptions.None)[1].Split(',', '}')[0] + "}]");
            });
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(UIManager.Scene.Sammons);
            WaitFor("SummonListRow(Clone)#1");
            Wait(1);
            Do("click SummonListRow(Clone)#1");
            WaitFor("ItemDetail(Clone)/btnYes");
            Assert.That(TextOf("ItemDetail(Clone)/txtNeedValue"), Is.EqualTo("1"));
            Do("click ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => Items.GetItemCount((int)ItemID.TimeSmooth) == 1, 10f), Is.True, "one item spent");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("ItemDetail(Clone)"), 10f), Is.True);
            Wait(1);

            // the finished row's reward button collects the area's money (more when the drawn summon's type is the area's)
            var reward = SummonCharacters.SaveData().Single().DispatchData().BonusReward();
            Assert.That(reward, Is.GreaterThanOrEqualTo(100));
            Do("click SummonListRow(Clone)/btnRewardGet#1");
            Assert.That(PlayerLoop.RunUntil(() => Database.Instance.SaveData.BaseData.Money == reward, 10f), Is.True, "collected");
            Assert.That(SummonCharacters.SaveData().All(x => x.DispatchData().IsEmpty()), Is.True);
        }
    }
}