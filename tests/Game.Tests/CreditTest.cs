using System.Reflection;
using JALRERA.Manager;
using JALRERA.Utility;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class CreditTest : GameFixture
    {
        [Test]
        public void PacksAreListedAPurchaseIsAnsweredUnpaidAndTheHistoryListsGrantedDia()
        {
            // a fresh app has no store yet; one a test before initialized would answer its gone IAPManager
            typeof(IAPManager).GetField("StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            AreaTest.StartToHomeWith(1000, 7);
            Do("click footer/btnDia");
            WaitFor("CreditListRow(Clone)#3");
            Assert.That(TextOf("CreditListRow(Clone)/txtDescription#1"), Is.EqualTo("10 dia"));
            Assert.That(TextOf("CreditListRow(Clone)/txtValue#2"), Is.EqualTo("×50"));
            Assert.That(TextOf("CreditListRow(Clone)/txtDescription#3"), Is.EqualTo("Starter pack"));
            // the help panel opens by itself the first time only
            Assert.That(AppConfig.IsInfoShownInAppPurchase, Is.True, "help panel shown once");
            Do("click panelCreditInfo/btnClose");
            Assert.That(PlayerLoop.RunUntil(() => !Shows("panelCreditInfo"), 5f), Is.True, "help panel closed");

            // the store answers unpaid: the player is told, no dia is credited on the server
            Do("click CreditListRow(Clone)/btnPurchase#1");
            Assert.That(PlayerLoop.RunUntil(() => Shows("Dialog(Clone)/txtTitle") && TextOf("Dialog(Clone)/txtTitle").StartsWith("PaymentRefused"), 10f), Is.True, "unpaid told");
            Assert.That(Post("apis/userCheck"), Does.Contain("\"Dia\":0,\"FreeDia\":7"));
            Do("click Dialog(Clone)/btnYes");

            // the history lists the 7 free dia granted through bulkGrantItems
            Do("click btnCreditHistory");
            WaitFor("CreditHistoryListRow(Clone)");
            Assert.That(TextOf("CreditHistoryListRow(Clone)/txtFree"), Is.EqualTo("7"));
            Assert.That(TextOf("CreditHistoryListRow(Clone)/txtToll"), Is.EqualTo("0"));
            Assert.That(TextOf("CreditHistoryList(Clone)/txtPage"), Is.EqualTo("1 / 1"));
        }
    }
}
