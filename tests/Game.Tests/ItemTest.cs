/*
 * Buys and uses items through the item list and its detail dialogs, then checks the outcome both
 * on screen and in the saved data. Each test reaches Home through AreaTest.StartToHomeWith, whose
 * second number the tests treat as the dia held (2, 0 and 5 below). Some tests also post save
 * calls before Start to seed held items, tickets or the money level. ItemRow finds a row by its
 * displayed name, so each purchase button is clicked by that row's number rather than a fixed
 * position.
 */
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.UI;
using NUnit.Framework;
using UniRx;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class ItemTest : GameFixture
    {
        /// <summary>Opens the item list from the footer (once) and gives the number of the row with this name.</summary>
        private static int ItemRow(string name)
        {
            // The list is opened only when it is not already showing, so a second ItemRow call in
            // the same test does not press the footer again.
            if (!Shows("ItemList(Clone)")) Do("click footer/btnItem");
            // Waiting for the second row's name makes sure at least two rows are built before the
            // scan reads them.
            WaitFor("ItemListRow(Clone)/txtName#2");
            // Rows are numbered from 1, and the scan stops at the first row whose name matches
            // exactly, quantity suffix such as ×1 included.
            var row = 1;
            while (TextOf("ItemListRow(Clone)/txtName#" + row) != name) row++;
            return row;
        }

        [Test]
        public void AnItemBoughtWithDiaIsHeldInTheItemBoxAndTooLittleDiaIsTold()
        {
            // Starts with 2 dia, so buying Time Smooth at 1 dia leaves 1.
            AreaTest.StartToHomeWith(0, 2);
            // Time Smooth costs 1 dia of the 2: the server holds one, the header shows 1 dia left
            Do("click ItemListRow(Clone)/btnPurchase#" + ItemRow("Time Smooth ×1"));
            WaitFor("ItemShopDetail(Clone)/btnYes");
            // A hold value of 0 confirms none of this item was held before buying.
            Assert.That(TextOf("ItemShopDetail(Clone)/txtHoldValue"), Is.EqualTo("0"));
            Do("click ItemShopDetail(Clone)/btnYes");
            // The save data is polled because the purchase lands after a server round trip; the ?.
            // keeps the poll from throwing while the item has no entry yet.
            Assert.That(PlayerLoop.RunUntil(() => Items.FindSaveData(ItemID.TimeSmooth)?.Count == 1, 10f), Is.True, "bought");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("header/txtDiaValue") == "1", 5f), Is.True, "dia shown after the purchase");
            // Dismisses the dialog shown after the purchase before the next purchase starts.
            Do("click Dialog(Clone)/btnYes");
            Wait(1);

            // Boys Mediator costs 5: the credit-empty dialog, nothing bought
            Do("click ItemListRow(Clone)/btnPurchase#" + ItemRow("Boys Mediator ×1"));
            WaitFor("ItemShopDetail(Clone)/btnYes");
            Do("click ItemShopDetail(Clone)/btnYes");
            // The number from DialogTitled serves twice: above 0 means the dialog exists, and
            // below it picks which btnYes to press.
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("MissingSoulStone") > 0, 5f), Is.True, "credit-empty dialog");
            // Null means no save entry was made for the item at all, not merely a count of zero.
            Assert.That(Items.FindSaveData(ItemID.BoysMediator), Is.Null);
            // Confirming leads to the credit list, which is closed to return to the item list.
            Do("click Dialog(Clone)/btnYes#" + AreaTest.DialogTitled("MissingSoulStone"));
            WaitFor("CreditList(Clone)");
            Do("click CreditList(Clone)/btnClose");
            Wait(1);

            // the item box's Items tab lists what is held
            Do("click ItemList(Clone)/btnItemBoxList");
            // Only the first box row is read, so Time Smooth must be the first item held.
            WaitFor("ItemBoxListRow(Clone)/txtName");
            Assert.That(TextOf("ItemBoxListRow(Clone)/txtName"), Does.Contain("Time Smooth"));
            Assert.That(TextOf("ItemBoxListRow(Clone)/txtItemHoldValue"), Does.Contain("1"));
        }
        [Test]
        public void ARecoveryTicketUsedFromTheItemDetailRefillsTheTickets()
        {
            // Before Start the server is given one item and a ticket count of 0, so the refill
            // below is measured from zero.
            AreaTest.StartToHomeWith(0, 0, () =>
            {
                Post("saveApis/saveUserItemData", "item_id", "1", "use_flg", "1", "buy_type", "3", "value", "1");
                Post("saveApis/saveUserData", "chara_ticket", "0");
            });
            // as the hell entrance opens it when no ticket is left
            TweenBaseObject<ItemDetail>.ShowContentsAsObservable().Subscribe(d => d.ItemsRow.SetValueAndForceNotify(Items.FindMaster(ItemID.TicketRecovery)));
            WaitFor("ItemDetail(Clone)/btnYes");
            Wait(1);
            Assert.That(TextOf("ItemDetail(Clone)/txtHoldValue"), Is.EqualTo("1"));
            Do("click ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => Items.GetItemCount((int)ItemID.TicketRecovery) == 0, 10f), Is.True, "used on the server");
            // Using the item takes the tickets from 0 to 3.
            Assert.That(Database.Instance.SaveData.BaseData.CharacterTicket, Is.EqualTo(3));
        }

        [Test]
        public void TheMoneyPackOfTheMoneyLevelIsBoughtWithDia()
        {
            // money_level 2 decides which pack the SpiritoLvDisp row offers; with 5 dia, its price
            // of 2 leaves 3.
            AreaTest.StartToHomeWith(0, 5, () => Post("saveApis/saveUserData", "money_level", "2"));
            var row = ItemRow("SpiritoLvDisp");
            Assert.That(TextOf("ItemListRow(Clone)/framePrice/txtPrice#" + row), Is.EqualTo("2"));
            Do("click ItemListRow(Clone)/btnPurchase#" + row);
            WaitFor("ItemShopDetail(Clone)/btnYes");
            Do("click ItemShopDetail(Clone)/btnYes");
            // level 2's pack: 2,000 money for 2 dia
            Assert.That(PlayerLoop.RunUntil(() => Database.Instance.SaveData.BaseData.Money == 2000, 10f), Is.True, "money bought");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("header/txtDiaValue") == "3", 5f), Is.True, "dia shown after the purchase");
        }

        [Test]
        public void TheMovieRewardPlaysTheAdAndShowsTheItemReceived()
        {
            // No dia is given, since this row is paid for by watching an ad.
            AreaTest.StartToHomeWith(0, 0);
            var row = ItemRow("Movie Reward");
            Do("click ItemListRow(Clone)/btnPurchase#" + row);
            WaitFor("ItemShopDetail(Clone)/btnYes");
            Do("click ItemShopDetail(Clone)/btnYes");
            // checkPlayBack, the ad watched to the end, playbackPresent: the item is in the server's present box
            WaitFor("PresentBoxDetailRow(Clone)/txtName");
            // UserRewardItemData holds the item the server chose, so the expected name is looked
            // up from its ID rather than fixed in the test.
            var received = Database.Instance.SaveData.UserRewardItemData;
            Assert.That(TextOf("PresentBoxDetailRow(Clone)/txtName"), Is.EqualTo(Items.FindMaster(received.ID).Name));
            Assert.That(Database.Instance.SaveData.UserPresentBoxData.Exists(p => p.ItemID == received.ID), Is.True, "in the present box");
            Do("click PresentBoxDetail(Clone)/btnClose");
            // After the detail closes, the row's description turns to SoldOut within 5 seconds.
            Assert.That(PlayerLoop.RunUntil(() => TextOf("ItemListRow(Clone)/txtDescription#" + row) == "SoldOut", 5f), Is.True, "not again until the wait is over");
        }
    }
}
