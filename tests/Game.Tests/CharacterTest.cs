/*
 * Walks the character screens from the footer: the list, a character's detail, the album with its
 * stories and stills, a contract change with an item, and avatar parts. Each test sets up save
 * data on the server during StartToHomeWith's setup and drives the screens by object path. It then
 * checks what the server holds, through Characters and Items, as well as what is shown.
 */
using System.Collections.Generic;
using System.Net.Http;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine.Hosting;

namespace Game.Tests
{
    public class CharacterTest : GameFixture
    {
        [Test]
        public void TheListHidesLockedOnesAndAPremiumStoryIsBoughtFromTheAlbum()
        {
            // character 1 past chapter 1 (scenario level 11), so its special still is offered
            AreaTest.StartToHomeWith(0, 12, () =>
            {
                // This setup posts updateScenario over HTTP directly rather than through Post. The
                // uid is read from the screen's txtUserID with its "ID: " prefix cut off.
                using (var client = new HttpClient())
                {
                    var form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["uid"] = TextOf("txtUserID").Substring("ID: ".Length),
                        ["character_id"] = "1", ["scenario"] = "11", ["UseItem"] = "[]"
                    });
                    // The base URL comes from the environment, so this test depends on that
                    // variable being set.
                    var url = System.Environment.GetEnvironmentVariable("JALRERA_API_URL") + "/saveApis/updateScenario";
                    // Result blocks until the reply arrives, and the setup fails unless the body
                    // contains "success".
                    Assert.That(client.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result, Does.Contain("\"success\""));
                }
            });
            Do("click footer/btnDevil");
            WaitFor("CharaListRow(Clone)#4");
            Assert.That(TextOf("CharaListRow(Clone)/txtName#1"), Is.EqualTo("Aster"));
            Assert.That(TextOf("CharaListRow(Clone)/txtName#4"), Is.EqualTo("？？？"), "a character not yet out");

            Do("click CharaListRow(Clone)/btnContents#1");
            WaitFor("CharaDetail(Clone)/btnAlbum");
            Wait(1); // taps count once the detail has opened
            Assert.That(TextOf("CharaProfileListRow(Clone)/txtValue#2"), Is.EqualTo("Reading"), "the character's answer to the second question");
            Do("click CharaDetail(Clone)/btnAlbum");
            WaitFor("CharaStillRow(Clone)#2");
            Assert.That(TextOf("CharaAlbum(Clone)/txtName"), Is.EqualTo("Aster"));
            Assert.That(Shows("CharaStoryRow(Clone)#2"), Is.True, "both chapters");
            Assert.That(Shows("CharaAlbum(Clone)/btnChange"), Is.False, "already contracted");

            // chapter 1's premium story (its special still), bought for 10 of the 12 dia
            Do("click CharaStoryRow(Clone)/btnContents#1");
            WaitFor("CharaStoryDetail(Clone)/btnPremiumPurchase");
            Do("click CharaStoryDetail(Clone)/btnPremiumPurchase");
            WaitFor("CharaPremiumDetail(Clone)/btnPremiumPurchase");
            Do("click CharaPremiumDetail(Clone)/btnPremiumPurchase");
            // The still is named by its number 2, the same one clicked in the album below. The dia
            // left is 12 - 10 = 2.
            Assert.That(PlayerLoop.RunUntil(() => Characters.FindSaveData(1).IsPremiumReleased(2), 10f), Is.True, "the server holds the still");
            Assert.That(Database.Instance.SaveData.BaseData.DiaTotal, Is.EqualTo(2));
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("PurchasePremium") > 0, 5f), Is.True, "offered to play");
            // Buttons are looked up under the matched title's own dialog, so the check reads that
            // dialog and not another clone.
            var offer = PlayerLoop.FindGameObject("Dialog(Clone)/txtTitle#" + AreaTest.DialogTitled("PurchasePremium")).transform.parent;
            Assert.That(offer.Find("btnNo").gameObject.activeSelf, Is.True, "from the album: asked Yes/No");

            // the bought still now opens the viewer; the dialog's Yes plays the story
            Do("click CharaStillRow(Clone)/btnContents#2");
            // Opening the viewer leaves the offer open, since its Yes is found again by title
            // afterwards.
            WaitFor("CharaStillList(Clone)");
            Do("click Dialog(Clone)/btnYes#" + AreaTest.DialogTitled("PurchasePremium"));
            // The menu index changing to HellTalkReflection is the sign that the story started.
            Assert.That(PlayerLoop.RunUntil(() => UIManager.MenuIndexProperty.Value == UIManager.Menu.HellTalkReflection, 5f), Is.True, "the story plays");
        }

        [Test]
        public void TheFooterLeavesTheStillViewer()
        {
            // Here the scenario is set through Post, so still 1 is in the album with no dia
            // granted or spent.
            AreaTest.StartToHomeWith(0, 0, () => Post("saveApis/updateScenario", "character_id", "1", "scenario", "11", "UseItem", "[]"));
            FromCharacterDetail(1, "btnAlbum");
            WaitFor("CharaStillRow(Clone)#1");
            Wait(1);
            Do("click CharaStillRow(Clone)/btnContents#1");
            WaitFor("CharaStillList(Clone)");
            Wait(1);
            // The footer's item button must replace the open viewer, not stack the item list over
            // it.
            Do("click footer/btnItem");
            Assert.That(PlayerLoop.RunUntil(() => Shows("ItemList(Clone)"), 5f), Is.True, "the item list opens");
            Assert.That(Shows("CharaStillList(Clone)"), Is.False, "the viewer is gone");
        }

        [Test]
        public void TheContractIsChangedWithABoysMediatorFromTheDetail()
        {
            // One item is granted during setup, so the hold value reads 1 and using it drops the
            // mediator's count to 0.
            AreaTest.StartToHomeWith(0, 0, () => Post("saveApis/saveUserItemData", "item_id", "3", "use_flg", "1", "buy_type", "3", "value", "1"));
            FromCharacterDetail(2, "btnChange");
            WaitFor("ItemDetail(Clone)/btnYes");
            Assert.That(TextOf("ItemDetail(Clone)/txtHoldValue"), Is.EqualTo("1"));
            Do("click ItemDetail(Clone)/btnYes");
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("ChangeNomination") > 0, 5f), Is.True, "asked to confirm");
            Do("click Dialog(Clone)/btnYes#" + AreaTest.DialogTitled("ChangeNomination"));
            // This title is a formatted text carrying the new character's name, not a bare key.
            Assert.That(PlayerLoop.RunUntil(() => AreaTest.DialogTitled("Briar に契約を変更しました") > 0, 10f), Is.True, "change told");
            Assert.That(Characters.CurrentRow().Name, Is.EqualTo("Briar"), "contracted on the server");
            Assert.That(Items.GetItemCount((int)ItemID.BoysMediator), Is.EqualTo(0), "the mediator used");
            // After one change, the detail no longer offers the change button.
            Assert.That(Shows("CharaDetail(Clone)/btnChange"), Is.False, "no second change offered");
        }

        [Test]
        public void AvatarPartsChosenInTheDetailAreWorn()
        {
            AreaTest.StartToHomeWith(0, 0);
            FromCharacterDetail(1, "btnAvatar");
            // the jacket on its own, then the second of the accessories
            WaitFor("CharaAvatarRow(Clone)/toggleContents#3");
            Wait(1);
            // Toggle 1 picks the jacket and toggle 3 the accessory saved as part 23. The expected
            // table lists every slot, with Necklace reading 0.
            Do("click CharaAvatarRow(Clone)/toggleContents#1");
            Do("click CharaAvatarRow(Clone)/toggleContents#3");
            Do("click CharaAvatar(Clone)/btnChange");
            // Part 23 is awaited first, and only then is the whole set compared, so the comparison
            // reads the saved result.
            Assert.That(PlayerLoop.RunUntil(() => Characters.FindSaveData(1).IsMountingAvatar(23), 10f), Is.True, "worn on the server");
            Assert.That(Characters.FindSaveData(1).AvatarData(), Is.EqualTo(new Dictionary<string, int> { { "Dress", 21 }, { "Necklace", 0 }, { "Wrist", 23 } }));
            Assert.That(PlayerLoop.RunUntil(() => !Shows("CharaAvatar(Clone)"), 5f), Is.True, "the avatar screen closes");
        }
    }
}
