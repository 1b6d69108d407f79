/*
 * Drives the area screens through the player loop from a home screen reached by StartToHomeWith,
 * clicking objects by path and waiting on what is shown. It then checks both the screen texts and
 * the save data read through Areas. DialogTitled finds one dialog among several clones by its
 * numbered title, and the tests use that number to press the same dialog's Yes. The three tests
 * cover a release with enough money, too little money or dia, an expansion with a repeated press,
 * and an area already at its maximum.
 */
using System;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;
using UnityPlayer;

namespace Game.Tests
{
    public class AreaTest : GameFixture
    {
        /// <summary>
        /// A player past the tutorial (the footer shows, a character contracted) who has earned money
        /// and free dia: both are posted to the server stand-in as the game sends them, before Start.
        /// </summary>
        internal static void StartToHomeWith(long money, int freeDia, Action beforeStart = null)
        {
            // The grant is posted inside the callback before beforeStart runs, so a caller's own
            // setup, such as buying area 2, can already spend the granted money and dia.
            StartAfterTutorial(() =>
            {
                Post("saveApis/bulkGrantItems", "game_type", "1", "GetItems", "[]", "money", money.ToString(), "free_dia", freeDia.ToString());
                beforeStart?.Invoke();
            });
            // Every test in this class clicks the footer's area button next, so its appearing is
            // the point where the home screen is ready.
            WaitFor("footer/btnArea");
        }

        /// <summary>Which of the dialogs on the screen (from 1) has that title; 0 when none.</summary>
        internal static int DialogTitled(string title)
        {
            // Titles are probed as #1, #2 and so on, stopping at the first number not shown, so
            // the first match wins. With titles "X" and "MissingSpirito" showing it returns 2;
            // with no dialog open it returns 0 at once.
            for (var n = 1; Shows("Dialog(Clone)/txtTitle#" + n); n++)
                if (TextOf("Dialog(Clone)/txtTitle#" + n) == title) return n;
            return 0;
        }

        private static void CloseDialog()
        {
            // Presses Yes on the first dialog under that path, then waits so the next click does
            // not land while it is closing.
            Do("click Dialog(Clone)/btnYes");
            Wait(1);
        }

        [Test]
        public void AnAreaIsReleasedWithMoneyAndTooLittleMoneyOrDiaIsTold()
        {
            StartToHomeWith(3000, 2);
            Do("click footer/btnArea");
            WaitFor("AreaListRow(Clone)#3");
            Assert.That(TextOf("AreaListRow(Clone)/txtName#2"), Is.EqualTo("Harbour"));
            Assert.That(TextOf("AreaListRow(Clone)/frameMoney/txtMoneyValue#2"), Is.EqualTo("1,000"));

            // Harbour costs 1,000 of the 3,000: released, the server keeps it and the money shown drops
            Do("click AreaListRow(Clone)#2");
            WaitFor("AreaDetail(Clone)/btnYes");
            Assert.That(TextOf("AreaDetail(Clone)/txtName"), Is.EqualTo("Harbour"));
            Do("click AreaDetail(Clone)/btnYes");
            WaitFor("Dialog(Clone)");
            Assert.That(PlayerLoop.RunUntil(() => Areas.GetSaveData(2) != null, 10f), Is.True, "released on the server");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("header/txtMoneyValue") == "2,000", 5f), Is.True, "money shown after the release");
            // After the release, the same row's price switches from money to dia. That price is 5,
            // which the later expansion attempt cannot pay with 2.
            Assert.That(TextOf("AreaListRow(Clone)/frameDia/txtDiaValue"), Is.EqualTo("5"), "now offers the expansion, the only one");
            CloseDialog();

            // Old Town costs 5,000: the money-empty dialog, nothing bought
            Do("click AreaListRow(Clone)#3");
            WaitFor("AreaDetail(Clone)/btnYes");
            Do("click AreaDetail(Clone)/btnYes");
            // The title is compared as the bare key, since LocalizeText returns each key
            // unchanged.
            Assert.That(PlayerLoop.RunUntil(() => DialogTitled("MissingSpirito") > 0, 5f), Is.True, "money-empty dialog");
            Assert.That(Areas.GetSaveData(3), Is.Null);
            // Leaving by the close button rather than the dialog buys nothing. The wait makes sure
            // the detail is hidden before row 2 is clicked again.
            Do("click AreaDetail(Clone)/btnClose");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("AreaDetail(Clone)"), 5f), Is.True, "detail closed");

            // Harbour's expansion costs 5 dia of the 2: the credit-empty dialog, then the dia shop
            Do("click AreaListRow(Clone)#2");
            WaitFor("AreaDetail(Clone)/btnYes");
            Assert.That(TextOf("AreaDetail(Clone)/txtTitle"), Is.EqualTo("AreaExtension"));
            Do("click AreaDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => DialogTitled("MissingSoulStone") > 0, 5f), Is.True, "credit-empty dialog");
            // The number DialogTitled returns picks the Yes of the matching dialog among the
            // clones.
            Do("click Dialog(Clone)/btnYes#" + DialogTitled("MissingSoulStone"));
            WaitFor("CreditListRow(Clone)/txtDescription");
            Assert.That(TextOf("CreditListRow(Clone)/txtDescription"), Is.EqualTo("10 dia"));
            Assert.That(Areas.GetSaveData(2).ReleaseCount, Is.EqualTo(1), "not expanded");
        }

        [Test]
        public void AReleasedAreaIsExpandedWithDia()
        {
            // Harbour is bought during setup, so its detail opens on the expansion at 5 of the 10
            // dia. The second Yes must not buy twice: the count goes from 1 to 2, not 3, and dia
            // reads 10 - 5 = 5.
            StartToHomeWith(1000, 10, () => Post("areaApis/buyArea", "area_id", "2"));
            Do("click footer/btnArea");
            WaitFor("AreaListRow(Clone)#3");
            Do("click AreaListRow(Clone)#2");
            WaitFor("AreaDetail(Clone)/btnYes");
            Assert.That(TextOf("AreaDetail(Clone)/txtReleseValue"), Is.EqualTo("5"));
            Do("click AreaDetail(Clone)/btnYes");
            Do("click AreaDetail(Clone)/btnYes"); // pressed again before the purchase is answered
            Assert.That(PlayerLoop.RunUntil(() => DialogTitled("AreaExtension") > 0, 5f), Is.True, "expansion told");
            // The pause gives a second purchase, had one been sent, time to reach the server
            // before the count is read.
            Wait(2);
            Assert.That(Areas.GetSaveData(2).ReleaseCount, Is.EqualTo(2), "expanded once on the server");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("header/txtDiaValue") == "5", 5f), Is.True, "dia shown after the expansion");
        }

        [Test]
        public void AFullyExpandedAreaOnlyCloses()
        {
            // Four buys bring area 2 to its maximum, so the detail offers only its frame close
            // button.
            StartToHomeWith(1000, 20, () => { for (var i = 0; i < 4; i++) Post("areaApis/buyArea", "area_id", "2"); });
            Do("click footer/btnArea");
            WaitFor("AreaListRow(Clone)#3");
            Do("click AreaListRow(Clone)#2");
            WaitFor("AreaDetail(Clone)/btnFrameClose");
            Wait(1);
            Assert.That(Shows("AreaDetail(Clone)/frameButtons"), Is.False, "no Yes/No at the maximum");
            var detail = PlayerLoop.FindGameObject("AreaDetail(Clone)");
            // Called directly because there is no Yes to click. At the maximum it must neither
            // post buyArea nor change the dia.
            detail.GetComponent<AreaDetail>().OnClicked(detail); // a select input
            Wait(2);
            Assert.That(Log, Has.None.Contains("areaApis/buyArea"), "nothing bought");
            Assert.That(TextOf("header/txtDiaValue"), Is.EqualTo("5"));
        }
    }
}
