using JALRERA.Games;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>What Home does besides its prompts: a mini game's takings left in PlayerPrefs, the banners, the reward video.</summary>
    public class HomeLeftoversTest : GameFixture
    {
        [Test]
        public void PendingTakingsBannersAndTheRewardVideo()
        {
            StartAfterTutorial(() =>
            {
                PlayerPrefs.SetInt("DataType", 1);
                PlayerPrefs.SetInt("SoulStone", 7);
                PlayerPrefs.SetInt("Spirit", 300);
                PlayerPrefs.SetInt("Medal", 2);
            });
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtMoneyValue") == "300", 10f), Is.True, "the money reached the header");
            Assert.That(TextOf("txtDiaValue") + " " + TextOf("txtGachaValue"), Is.EqualTo("7 2"));
            Assert.That(PlayerPrefs.HasKey("DataType"), Is.False, "granted once");
            Assert.That(Post("apis/userCheck"), Does.Contain("\"FreeDia\":7"));

            // the day's prompts, then the banners: next, back, a tap follows the link
            AnswerTheDaysPrompts();
            WaitFor("HomeBannerListRow(Clone)/btnBanner");
            Wait(1);
            Assert.That(Shows("HomeBannerList(Clone)/btnPrev") || !Shows("HomeBannerList(Clone)/btnNext"), Is.False, "first of two");
            Do("click btnNext");
            Assert.That(Shows("HomeBannerList(Clone)/btnPrev") && !Shows("HomeBannerList(Clone)/btnNext"), Is.True, "second of two");
            Do("click btnPrev");
            Do("click btnContents");
            Assert.That(Log, Has.Some.EqualTo("Application.OpenURL https://example.com/news"));

            // left alone, the carousel moves on 4 s after the last change, and from the last back to the first
            Wait(5.5f);
            Assert.That(Shows("HomeBannerList(Clone)/btnPrev") && !Shows("HomeBannerList(Clone)/btnNext"), Is.True, "advanced by itself");
            Wait(5f);
            Assert.That(Shows("HomeBannerList(Clone)/btnNext") && !Shows("HomeBannerList(Clone)/btnPrev"), Is.True, "back to the first");

            // a banner whose image fails to download hides its row, and the failure goes no further
            HomeBannerListRow row = null;
            HomeBannerListRow.CreateAsObservable(new BannerData { id = 3, url = "nothing", image_path = System.Environment.GetEnvironmentVariable("JALRERA_API_URL") + "/banners/images/missing.png" })
                             .Subscribe(r => row = r);
            Assert.That(PlayerLoop.RunUntil(() => row != null && !row.gameObject.activeSelf, 5f), Is.True, "row hidden");
            Assert.That(Log, Has.None.Contains("WWWErrorException"), "the error is handled");

            // the home talk released as its scenario would: the reward video, its ad, its item, then the countdown
            Do("message homeTalk WaitMessageCode");
            Assert.That(PlayerLoop.RunUntil(() => PlayerLoop.FindGameObject("rewardVideo/btnCM").GetComponent<UnityEngine.UI.Button>().interactable, 5f), Is.True, "reward ready");
            Do("click rewardVideo/btnCM");
            WaitFor("ItemShopDetail(Clone)");
            Do("click ItemShopDetail(Clone)/btnYes");
            WaitFor("PresentBoxDetailRow(Clone)");
            Assert.That(Log, Has.Some.Contains("rewardApis/playbackPresent"));
            Wait(1.5f);
            Assert.That(TextOf("rewardVideo/txtTimer"), Does.StartWith("00:59:"));
        }
    }
}
