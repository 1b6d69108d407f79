/*
 * Exercises the summon list opened from Home. It covers rows for owned summons, dispatching an
 * idle one to an area and hurrying a running dispatch with a Time Smooth. It also covers
 * collecting one or all finished dispatches with the offer to send them again, plus the sort
 * panel's order, filter and remembered choices. Server state is prepared by posting to the save
 * and area APIs, and the UI is then checked against SummonCharacters' save data. Rows are picked
 * by a #n suffix counted from 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;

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
            // The test waits for as many rows as distinct summons owned, which is 1 if both draws
            // gave the same summon.
            WaitFor("SummonListRow(Clone)/txtName#" + owned);
            Assert.That(Shows("SummonListRow(Clone)#" + (owned + 1)), Is.False, "only the drawn summons");
            // This is polled because the row's area text may fill in after the row appears.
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
            // It counts summons whose dispatch data is not empty, and exactly one must be out.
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
                // The gacha answer is cut as text: the drawn id is whatever follows the first
                // "SummonID": up to the next comma or brace. For example, ..."SummonID":17,...
                // gives 17.
                Post("areaApis/summonDispatch", "Dispatch", "[{\"AreaId\":1,\"SummonId\":" + Post("saveApis/getGachaApi", "gacha_type", "3").Split(new[] { "\"SummonID\":" }, 2, System.StringSplitOptions.None)[1].Split(',', '}')[0] + "}]");
            });
            AnswerTheDaysPrompts();
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(UIManager.Scene.Sammons);
            WaitFor("SummonListRow(Clone)#1");
            Wait(1);
            Do("click SummonListRow(Clone)#1");
            WaitFor("ItemDetail(Clone)/btnYes");
            // A 30-minute dispatch needs one Time Smooth.
            Assert.That(TextOf("ItemDetail(Clone)/txtNeedValue"), Is.EqualTo("1"));
            Do("click ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => Items.GetItemCount((int)ItemID.TimeSmooth) == 1, 10f), Is.True, "one item spent");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("ItemDetail(Clone)"), 10f), Is.True);
            Wait(1);

            // the finished row's reward button collects the area's money (more when the drawn summon's type is the area's)
            var reward = SummonCharacters.SaveData().Single().DispatchData().BonusReward();
            // The reward is at least the area's base of 100, the figure the dispatch detail shows
            // for Market Street.
            Assert.That(reward, Is.GreaterThanOrEqualTo(100));
            Do("click SummonListRow(Clone)/btnRewardGet#1");
            // Money started at 0, so after collecting it must equal the reward exactly.
            Assert.That(PlayerLoop.RunUntil(() => Database.Instance.SaveData.BaseData.Money == reward, 10f), Is.True, "collected");
            Assert.That(SummonCharacters.SaveData().All(x => x.DispatchData().IsEmpty()), Is.True);

            // then the offer to send it to the same area again
            WaitForDialog("UsingSummon");
            // This is the single-summon wording. Collecting several summons gives
            // RediscoveringGroup instead.
            Assert.That(TextOf("Dialog(Clone)/txtDetail"), Is.EqualTo("RediscoveringSingle"));
            Do("click Dialog(Clone)/btnYes");
            // AreaID back at 1 means the summon was sent to the same area again.
            Assert.That(PlayerLoop.RunUntil(() => SummonCharacters.SaveData().Single().AreaID == 1, 10f), Is.True, "dispatched again on the server");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("SummonListRow(Clone)/dispatchCondition/txtAreaName#1") == "Market Street", 5f), Is.True);
        }

        /// <summary>Draws from the free gacha on the server until the user owns that many different summons.</summary>
        private static List<int> DrawSummons(int count)
        {
            var owned = new List<int>();
            // Each gacha answer carries the whole SaveSummonData list, so owned is replaced rather
            // than appended, and a repeat draw adds nothing. After 50 draws the loop stops and the
            // assertion below fails.
            for (var i = 0; i < 50 && owned.Count < count; i++)
                using (var answer = JsonDocument.Parse(Post("saveApis/getGachaApi", "gacha_type", "3")))
                    owned = answer.RootElement.GetProperty("SaveSummonData").EnumerateArray().Select(x => x.GetProperty("SummonID").GetInt32()).ToList();
            Assert.That(owned.Count, Is.GreaterThanOrEqualTo(count));
            return owned;
        }

        [Test]
        public void AllGetCollectsEveryFinishedDispatch()
        {
            // two drawn summons finished (a Time Smooth each) in Market Street and Harbour
            AreaTest.StartToHomeWith(1000, 0, () =>
            {
                // Two distinct summons are needed so each area gets its own.
                var summons = DrawSummons(2);
                Post("areaApis/buyArea", "area_id", "1");
                Post("areaApis/buyArea", "area_id", "2");
                Post("saveApis/saveUserItemData", "item_id", "2", "use_flg", "1", "buy_type", "3", "value", "2");
                Post("areaApis/summonDispatch", "Dispatch", "[{\"AreaId\":1,\"SummonId\":" + summons[0] + "},{\"AreaId\":2,\"SummonId\":" + summons[1] + "}]");
                // Both dispatches are hurried on the server, so they are finished before the list
                // opens.
                Post("areaApis/useDispatchItem", "summon_id", summons[0].ToString());
                Post("areaApis/useDispatchItem", "summon_id", summons[1].ToString());
            });
            AnswerTheDaysPrompts();
            Do("click btnSammons");
            WaitFor("SummonListRow(Clone)#2");
            Wait(1);
            var reward = SummonCharacters.SaveData().Where(x => x.IsWorkFinished()).Sum(x => x.DispatchData().BonusReward());
            Assert.That(reward, Is.GreaterThanOrEqualTo(350));

            Do("click SummonList(Clone)/btnAllGet");
            Assert.That(PlayerLoop.RunUntil(() => Database.Instance.SaveData.BaseData.Money == reward, 10f), Is.True, "both collected");
            Assert.That(SummonCharacters.SaveData().All(x => x.DispatchData().IsEmpty()), Is.True);
            // the offer to send both again, declined
            WaitForDialog("UsingSummon");
            Assert.That(TextOf("Dialog(Clone)/txtDetail"), Is.EqualTo("RediscoveringGroup"));
            Do("click Dialog(Clone)/btnNo");
            Wait(2);
            Assert.That(SummonCharacters.SaveData().All(x => x.DispatchData().IsEmpty()), Is.True, "nothing sent");
            // Once nothing is left to collect, the All Get button is disabled.
            Assert.That(PlayerLoop.FindGameObject("SummonList(Clone)/btnAllGet").GetComponent<Button>().interactable, Is.False);
        }

        private static IEnumerable<string> ListedNames()
        {
            // The loop stops at the first missing row, so names come out in list order.
            for (var n = 1; Shows("SummonListRow(Clone)#" + n); n++) yield return TextOf("SummonListRow(Clone)/txtName#" + n);
        }

        [Test]
        public void TheSortPanelOrdersFiltersAndIsRemembered()
        {
            AreaTest.StartToHomeWith(0, 0);
            Do("click btnSammons");
            WaitFor("SummonList(Clone)/btnSort");
            Wait(1);
            Do("click SummonList(Clone)/btnSort");
            WaitFor("SummonSort(Clone)/toggleDesc");
            Wait(1);
            Do("click SummonSort(Clone)/toggleDesc");
            Do("click SummonSort(Clone)/toggleType");
            Do("click SummonSort(Clone)/toggleHidden"); // off: the summons not owned are listed too
            Do("click SummonSort(Clone)/btnClose");
            // every master summon (none owned), by type (Balance 3, Speed 2, Power 1) then ID, descending
            var expected = new[] { "Tuft", "Ember", "Moss", "Wisp", "Pip" };
            // This is polled because the list is rebuilt after the panel closes. The failure
            // message shows what was actually listed.
            Assert.That(PlayerLoop.RunUntil(() => ListedNames().SequenceEqual(expected), 5f), Is.True, string.Join(",", ListedNames()));

            // the list opened again keeps the order, and the panel shows the choices
            Do("click footer/btnHome");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("SummonList(Clone)"), 5f), Is.True);
            Do("click btnSammons");
            Assert.That(PlayerLoop.RunUntil(() => ListedNames().SequenceEqual(expected), 10f), Is.True, string.Join(",", ListedNames()));
            Wait(1);
            Do("click SummonList(Clone)/btnSort");
            WaitFor("SummonSort(Clone)/toggleDesc");
            // The three toggles come back as on, on, off, just as they were set above.
            Assert.That(new[] { "toggleDesc", "toggleType", "toggleHidden" }.Select(t => PlayerLoop.FindGameObject("SummonSort(Clone)/" + t).GetComponent<Toggle>().isOn),
                        Is.EqualTo(new[] { true, true, false }));
        }

        [Test]
        public void ShowAllListsUnownedSummonsWithoutCrashing()
        {
            // one drawn summon; "show all" by working time, as a previous session left the panel
            PlayerPrefs.SetInt("SortOption", 2);
            // Both preferences are written before the host starts, so the list opens with them
            // already applied.
            PlayerPrefs.SetInt("ReleaseHidden", 1);
            AreaTest.StartToHomeWith(0, 0, () => DrawSummons(1));
            Do("click btnSammons");
            // The list shows five rows even though only one summon is owned.
            WaitFor("SummonListRow(Clone)#5");
            Wait(1);
            // The first row whose summon has no save data is the unowned one.
            var unowned = Enumerable.Range(1, 5).First(n => SummonCharacters.FindSaveData(PlayerLoop.FindGameObject("SummonListRow(Clone)#" + n).GetComponent<SummonListRow>().SummonRow.Value.ID) == null);
            Assert.That(PlayerLoop.FindGameObject("SummonListRow(Clone)/txtName#" + unowned).GetComponent<TMPro.TextMeshProUGUI>().enabled, Is.False, "its name is hidden");

            // tapping it sends nothing anywhere; its detail opens without a level
            Do("click SummonListRow(Clone)#" + unowned);
            Wait(1);
            Assert.That(Shows("DispatchList(Clone)"), Is.False);
            Do("click SummonListRow(Clone)/btnDetail#" + unowned);
            WaitFor("SummonDetail(Clone)/txtLevel");
            Assert.That(TextOf("SummonDetail(Clone)/txtLevel"), Is.Empty);
            // Log holds everything the fixture captured during the test. A null reference while
            // building the unowned row or its detail would show up there.
            Assert.That(Log, Has.None.Contains("NullReferenceException"));
        }
    }
}
