using JALRERA.Games;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class ItemTest : GameFixture
    {
        [Test]
        public void AnItemBoughtWithDiaIsHeldInTheItemBoxAndTooLittleDiaIsTold()
        {
            AreaTest.StartToHomeWith(0, 2);
            Do("click footer/btnItem");
            WaitFor("ItemListRow(Clone)/txtName#2");
            Assert.That(TextOf("ItemListRow(Clone)/txtName#2"), Is.EqualTo("Time Smooth ×1"));

            // Time Smooth costs 1 dia of the 2: the server holds one, the header shows 1 dia left
            Do("click ItemListRow(Clone)/btnPurchase#2");
            WaitFor("ItemShopDetail(Clone)/btnYes");
            Assert.That(TextOf("ItemShopDetail(Clone)/txtHoldValue"), Is.EqualTo("0"));
            Do("click ItemShopDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => Items.FindSaveData(ItemID.TimeSmooth)?.Count == 1, 10f), Is.True, "bought");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("header/txtDiaValue") == "1", 5f), Is.True, "dia shown after the purchase");
            Do("click Dialog(Clone)/btnYes");
            Wait(1);

            // Boys Mediator costs 5: the credit-empty dialog, nothing bought
            Do("click ItemListRow(Clone)/btnPurchase#4");
            WaitFor("ItemShopDetail(Clone)/btnYes");
            Do("click ItemShopDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("MissingSoulStone") > 0, 5f), Is.True, "credit-empty dialog");
            Assert.That(Items.FindSaveData(ItemID.BoysMediator), Is.Null);
            Do("click Dialog(Clone)/btnYes#" + AreaTest.DialogTitled("MissingSoulStone"));
            WaitFor("CreditList(Clone)");
            Do("click CreditList(Clone)/btnClose");
            Wait(1);

            // the item box's Items tab lists what is held
            Do("click ItemList(Clone)/btnItemBoxList");
            WaitFor("ItemBoxListRow(Clone)/txtName");
            Assert.That(TextOf("ItemBoxListRow(Clone)/txtName"), Does.Contain("Time Smooth"));
            Assert.That(TextOf("ItemBoxListRow(Clone)/txtItemHoldValue"), Does.Contain("1"));
        }
    }
}
