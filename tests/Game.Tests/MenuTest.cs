/*
 * Opens Home's menu and works through its rows using the UI. The tests assert on texts, toggles,
 * PlayerPrefs, URLs written to Log and the server's userCheck answer. Every test reaches Home
 * through ToHome, which clears the day's prompts first; the present box test seeds a review answer
 * before Start, which changes how many prompts ToHome answers. The device change test saves a
 * password backup, then resets the loop and points the persistent data path at a new temp folder,
 * so a second start acts as another device restoring with the shown code.
 */
using System.Linq;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The settings menu's rows, the present box and the device change, from Home's menu button.</summary>
    public class MenuTest : GameFixture
    {
        [Test]
        public void RankingShowsThePeriodsAndTheOwnRow()
        {
            ToHome();
            // Points are posted before the ranking opens, so the player's own row shows 300 with
            // its unit suffix.
            Post("saveApis/updateScenario", "character_id", "1", "point", "300");
            Do("click HomeScene/btnMenu");
            Do("click Ranking/button");
            Assert.That(PlayerLoop.RunUntil(() => Shows("personalRankingRow") && TextOf("personalRankingRow/txtValue") == "300円", 10f), Is.True, "own row");
            Assert.That(TextOf("txtPrev"), Is.EqualTo("前日"));
            // btnPrev is disabled because the player has no points in an earlier period.
            Assert.That(Button("btnPrev").interactable, Is.False, "no older points");
            // Choosing Weekly changes the period label and turns the Daily toggle off.
            Do("click Weekly");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtPrev") == "前週", 10f), Is.True, "weekly");
            Assert.That(PlayerLoop.FindGameObject("Daily").GetComponent<UnityEngine.UI.Toggle>().isOn, Is.False);
        }

        [Test]
        public void RowsChangeTheNameSwitchTheSoundAndOpenTheirLinksAndPanels()
        {
            ToHome();
            Do("click HomeScene/btnMenu");

            // the name: an empty one is refused (Cancel hands over ""), a new one is saved and confirmed
            Do("click NameChange/button");
            WaitForDialog("Rename");
            // The one-second wait lets the refusal finish before the row is pressed again.
            Do("click btnNo");
            Wait(1);
            Do("click NameChange/button");
            WaitForDialog("Rename");
            Do("type inputField Alice");
            Do("click btnYes");
            WaitForDialog("ChangeNameMessage");
            // The new name is read back from userCheck, so the server's copy is checked and not
            // just the screen.
            Assert.That(Post("apis/userCheck"), Does.Contain("\"Name\":\"Alice\""));
            Do("click btnYes");

            // sound effects and music off, remembered
            Do("click ToggleSoundSE/button");
            Do("click ToggleSoundBGM/button");
            // GetInt falls back to 1 when the key is missing, so reading 0 proves the setting was
            // written.
            Assert.That(PlayerPrefs.GetInt("Settings_SwitchSound", 1) == 0 && !SoundManager.IsBGMOn, Is.True, "sound off");

            // links
            foreach (var row in new[] { "OfficalTwetter", "Notice", "HowToUse", "ContuctUs", "SQ" }) Do("click " + row + "/button");
            Wait(1);
            var links = Log.Where(l => l.StartsWith("Application.OpenURL")).ToList();
            // Exactly five OpenURL lines means one per row, none missed or doubled; on failure the
            // message lists them.
            Assert.That(links.Count, Is.EqualTo(5), string.Join("\n", links));
            // The contact link is a mailto whose text carries the player's user id.
            Assert.That(links.Any(l => l.StartsWith("Application.OpenURL mailto:") && l.Contains(Uid)), Is.True, "mail with the user id");

            // the terms list and one of its terms
            Do("click Terms/button");
            WaitFor("TermsListPanel(Clone)");
            Do("click btnPrivacyPolicy");
            WaitFor("TermsPanel(Clone)");
            Assert.That(TextOf("TermsPanel(Clone)/txtTitle"), Is.EqualTo("PrivacyPolicy"));
        }

        [Test]
        public void RewardVideoRowPlaysTheAdGrantsAnItemThenCountsDown()
        {
            ToHome();
            Do("click HomeScene/btnMenu");
            // The ad button is polled for up to 5 seconds until it turns interactable.
            Assert.That(PlayerLoop.RunUntil(() => Button("RewardVideo/rewardContents/btnCM").interactable, 5f), Is.True, "ready");
            Do("click RewardVideo/rewardContents/btnCM");
            WaitFor("ItemShopDetail(Clone)");
            Do("click ItemShopDetail(Clone)/btnYes");
            WaitFor("PresentBoxDetailRow(Clone)");
            Assert.That(Log, Has.Some.Match("rewarded .*playing"), "the ad");
            Assert.That(Log, Has.Some.Contains("rewardApis/playbackPresent"));
            Assert.That(Post("apis/userCheck"), Does.Contain("\"PresentBoxData\":[{"), "the item in the present box");
            Wait(1.5f);
            // The countdown starts just below an hour, so 1.5 seconds later the timer reads 00:59:
            // and the button stays disabled.
            Assert.That(TextOf("RewardVideo/rewardContents/txtTimer"), Does.StartWith("00:59:"));
            Assert.That(Button("RewardVideo/rewardContents/btnCM").interactable, Is.False);
        }

        [Test]
        public void PresentBoxGetsOneThenAll()
        {
            // the review answered before Start: its reward and the login bonus are in the box
            ToHome(() => Post("saveApis/saveEnquete", "enquete_id", "1", "disp_flg", "0"));
            Do("click HomeScene/btnMenu");
            Do("click PresentBox/button");
            WaitFor("PresentBoxRow(Clone)");
            Wait(1);
            var before = Rows("PresentBoxRow(Clone)");
            // With the review answered beforehand, ToHome answers only 2 prompts, and the box
            // starts with 2 entries.
            Assert.That(before, Is.EqualTo(2), "the login bonus and the review answer");
            // A row's btnPurchase receives that one present.
            Do("click btnPurchase");
            WaitFor("PresentBoxDetail(Clone)");
            Assert.That(PlayerLoop.RunUntil(() => Rows("PresentBoxDetailRow(Clone)") == 1, 10f), Is.True, "received one");
            Do("click PresentBoxDetail(Clone)/btnClose");
            // before - 1 means the 2 entries drop to 1.
            Assert.That(PlayerLoop.RunUntil(() => Rows("PresentBoxRow(Clone)") == before - 1, 10f), Is.True, "one less in the box");
            Do("click btnAllGet");
            WaitFor("PresentBoxDetail(Clone)");
            // All-get receives the remaining present; the detail count and the emptied box must
            // both hold in the same poll.
            Assert.That(PlayerLoop.RunUntil(() => Rows("PresentBoxDetailRow(Clone)") == before - 1 && Rows("PresentBoxRow(Clone)") == 0, 10f), Is.True, "received the rest");
            // An empty PresentBoxData from the server shows the box was cleared there too.
            Assert.That(Post("userApis/getPresentUserData"), Does.Contain("\"PresentBoxData\":[]"));
            Assert.That(TextOf("txtGachaValue"), Is.Not.EqualTo("0"), "the medals reached the header");
        }

        [Test]
        public void BackupThenRestoreOnAnotherDevice()
        {
            ToHome();
            // The id is kept so it can be compared after the restore; it is also the code the
            // backup shows.
            var uid = Uid;
            Do("click HomeScene/btnMenu");
            Do("click BackUp/button");
            WaitFor("DeviceChangePanel(Clone)");
            Do("click btnPassCode");
            WaitFor("BackupSystemPanel(Clone)");
            Do("type inputPassword pass1234");
            Do("click btnDone");
            // The code field must show the player's own user id.
            Assert.That(PlayerLoop.RunUntil(() => Shows("codeFrame/inputCode") && TextOf("codeFrame/inputCode") == uid, 10f), Is.True, "the code shown");
            Assert.That(TextOf("BackupSystemPanel(Clone)/inputPassword"), Is.EqualTo("pass1234"));

            // a fresh data folder: the title's device change, a wrong password first
            PlayerLoop.Reset();
            Application.SetPersistentDataPath(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jalrera-tests", System.Guid.NewGuid().ToString("N")));
            Start("Initialize");
            WaitFor("btnYes");
            Do("click btnYes");
            // The user id label starting with "ID: " marks sign-in, allowed up to 30 seconds.
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtUserID").StartsWith("ID: "), 30f), Is.True, "signed in");
            WaitFor("btnChange");
            Do("click btnChange");
            WaitFor("DeviceChangePanel(Clone)");
            Do("click btnPassCode");
            WaitFor("BackupSystemPanel(Clone)");
            // The first device's id is typed as the transfer code.
            Do("type inputCode " + uid);
            Do("type inputPassword wrong");
            Do("click btnDone");
            WaitForDialog("InheritSettingError");
            // After the error, only the password is retyped before the second attempt.
            Do("click btnYes");
            Do("type inputPassword pass1234");
            Do("click btnDone");
            WaitForDialog("InheritSuccess");
            // After success, the signed-in id is the first device's.
            Assert.That(Uid, Is.EqualTo(uid));
        }

        [Test]
        public void LineRouteReachesTheSignInThatNeverSignsIn()
        {
            ToHome();
            Do("click HomeScene/btnMenu");
            Do("click BackUp/button");
            WaitFor("DeviceChangePanel(Clone)");
            Do("click DeviceChangePanel(Clone)/btnLINELogin");
            // The login button on this panel ends in the LineLoginError dialog rather than a
            // sign-in.
            WaitForDialog("LineLoginError");
        }

        /// <summary>
        /// Counts active objects whose name matches exactly.
        /// </summary>
        private static int Rows(string name) => PlayerLoop.LiveGameObjects().Count(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// Takes the Button of the object found by this name; used to read interactable.
        /// </summary>
        private static UnityEngine.UI.Button Button(string name) => PlayerLoop.FindGameObject(name).GetComponent<UnityEngine.UI.Button>();

        /// <summary>A player past the tutorial at Home, the day's prompts answered (login bonus, tickets, and the review unless answered before Start).</summary>
        private static void ToHome(System.Action answered = null)
        {
            // The optional action runs before Start to seed the server.
            StartAfterTutorial(answered);
            // 4 covers the login bonus, the tickets and the two review dialogs; a seed is assumed
            // to answer the review, leaving 2.
            AnswerTheDaysPrompts(answered == null ? 4 : 2);
            Wait(2);
        }
    }
}
