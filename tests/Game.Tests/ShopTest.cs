/*
 * Drives the shop from Home's footer through both of its tabs. The presents tab lists presents
 * sorted by dia, then money, and one is bought for money. On the avatars tab an avatar is bought
 * for dia, and the list is rebuilt with that row sold out. Two purchases are then refused, one for
 * too little money and one for too little dia, and the dia refusal leads into the dia shop. After
 * each purchase the test checks item counts, the header's money and which dialogs are showing.
 */
using JALRERA.Games;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class ShopTest : GameFixture
    {
        [Test]
        public void TabsListTheirTableSortedAndPurchasesAreMadeOrTold()
        {
            AreaTest.StartToHomeWith(1000, 2);
            // This is set before the shop opens, so the list is built with the present flagged.
            // Its dia and money then appear in the avatar frames of row 3.
            Presents.FindMaster(13).IsAvatar = true; // an avatar present
            Do("click footer/btnShop");
            WaitFor("ShopListRow(Clone)/txtName#3");
            Wait(1);
            Assert.That(TextOf("ShopListRow(Clone)/txtName#1"), Is.EqualTo("Flower Bouquet"), "sorted by dia, then money");
            Assert.That(TextOf("ShopListRow(Clone)/txtName#3"), Is.EqualTo("Silver Ring"));
            Assert.That(TextOf("ShopListRow(Clone)/txtAvatarMoneyValue#3") + " " + TextOf("ShopListRow(Clone)/txtPriceValue#3"),
                        Is.EqualTo("3 2,000"), "an avatar present's dia and money, each in its frame as an avatar's");
            Assert.That(Shows("ShopListRow(Clone)#4"), Is.False, "the presents tab lists no avatars");

            // a present for money: 500 of the 1,000
            Do("click ShopListRow(Clone)/btnPurchase#1");
            WaitFor("ShopDetail(Clone)/btnYes");
            Do("click ShopDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => Items.GetItemCount(11) == 1, 10f), Is.True, "bought");
            // This is polled rather than read once because the header may refresh after the item
            // count does. The expected value is 1,000 less the bouquet's 500.
            Assert.That(PlayerLoop.RunUntil(() => TextOf("header/txtMoneyValue") == "500", 5f), Is.True);
            // The purchase's result dialog has to be dismissed before the detail is expected to
            // close.
            Do("click Dialog(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("ShopDetail(Clone)"), 5f), Is.True, "detail closed");

            // the avatars tab; an avatar for dia rebuilds the list with it sold out
            Do("click ShopList(Clone)/toggleBanners#2");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("ShopListRow(Clone)/txtName#1") == "Gold Bracelet", 5f), Is.True);
            Assert.That(TextOf("ShopListRow(Clone)/txtName#3"), Is.EqualTo("Red Jacket"));
            Assert.That(Shows("ShopListRow(Clone)#4"), Is.False, "the avatars tab lists no presents");
            Assert.That(Shows("ShopListRow(Clone)/frameSoldOut"), Is.False);
            Do("click ShopListRow(Clone)/btnPurchase#1");
            WaitFor("ShopDetail(Clone)/btnAvatarCredit");
            Do("click ShopDetail(Clone)/btnAvatarCredit");
            // The sold-out frame only shows once the list has been rebuilt from the server's
            // answer, so up to 10 seconds are allowed.
            Assert.That(PlayerLoop.RunUntil(() => Shows("ShopListRow(Clone)/frameSoldOut"), 10f), Is.True, "rebuilt, sold out");
            Assert.That(Items.GetItemCount(23), Is.EqualTo(1));
            Do("click Dialog(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("ShopDetail(Clone)"), 5f), Is.True, "detail closed");

            // too little money, then too little dia: told, and the dia shop opens
            Do("click ShopListRow(Clone)/btnPurchase#2");
            WaitFor("ShopDetail(Clone)/btnAvatarMoney");
            Do("click ShopDetail(Clone)/btnAvatarMoney");
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("MissingSpirito") > 0, 5f), Is.True, "money-empty dialog");
            Do("click Dialog(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("ShopDetail(Clone)"), 5f), Is.True, "detail closed");
            Do("click ShopListRow(Clone)/btnPurchase#2");
            WaitFor("ShopDetail(Clone)/btnAvatarCredit");
            Do("click ShopDetail(Clone)/btnAvatarCredit");
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("MissingSoulStone") > 0, 5f), Is.True, "credit-empty dialog");
            // The #n suffix selects among several matching dialogs. The value DialogTitled
            // returned is used as that index, so the click lands on the last dialog with this
            // title.
            Do("click Dialog(Clone)/btnYes#" + AreaTest.DialogTitled("MissingSoulStone"));
            WaitFor("CreditListRow(Clone)");
            // The refused purchase left item 22 ungranted.
            Assert.That(Items.GetItemCount(22), Is.EqualTo(0));
        }
    }
}
