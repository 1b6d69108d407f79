/*
 * Calls each server API wrapper once as a Unity coroutine test. Every test first yields
 * Initialize, which waits for a helper AllApiTest component to finish its start-up. It then builds
 * the shared Api client from a uid kept in PlayerPrefs or, when none is stored, from a newly
 * registered debug user whose uid it then stores. Each test wraps one API observable in a UniRx
 * yield instruction and waits on it. No test asserts on the response, so a test fails only when
 * the request errors or a line throws. The Database alias pins that name to the JALRERA.Manager
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using _SQ.Scripts.Api;
using static _SQ.Scripts.Api.Gacha;
using static _SQ.Scripts.Api.Item;
using static _SQ.Scripts.Api.Scenario;
using NUnit.Framework;
using PrimeFramework.Semantic;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Database = JALRERA.Manager.Database;

namespace Demons.UnitTest.Api
{
    /// <summary>
    /// Base fixture for every API test class below, and also the component type that
    /// MonoBehaviourTest spawns; it reports finished once its own Start has run.
    /// </summary>
    public class AllApiTest : TestScene, IMonoBehaviourTest
    {
        /// <summary>
        /// ユニットテスト用のUidを登録するためのパス
        /// </summary>
        public const string UnitTestUidPlayerPrefsPath = "UnitTestUid";

        /// <summary>
        /// Set at the end of Start, after OnStart returns; IsTestFinished reads it, so the
        /// MonoBehaviourTest wait in Initialize lasts until start-up is done.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Client built by Initialize and null until then, so every test must yield Initialize
        /// before touching Api.
        /// </summary>
        protected JALRERA.Manager.Api Api;

        /// <summary>
        /// Uidが存在しないかチェック
        /// プレイヤーとして登録されていないなら新規でユーザー登録を行う
        /// </summary>
        /// <returns></returns>
        protected IEnumerator Initialize()
        {
            // MonoBehaviourTest adds a separate AllApiTest to a new GameObject and keeps this
            // coroutine waiting while that component's IsTestFinished is false, that is, until its
            // Start has called OnStart.
            yield return new MonoBehaviourTest<AllApiTest>();

            //既に以前ログイン済みならUidを元に認証トークンを作成
            if (HasUid())
            {
                // Reuses the user registered on an earlier run, so repeated runs build the token
                // from the same stored uid instead of registering again.
                Api = new JALRERA.Manager.Api(new AuthenticationToken(Uid));
            }
            //新規にユーザー登録を行う
            else
            {
                var auth = new _SQ.Scripts.Api.Authentication();
                var debugToken = auth.DebugNewUserResistAsObservable();
                // With UniRx's default, an error from the observable is rethrown when this
                // instruction finishes, which is what makes a failed request fail the test.
                var sub = debugToken.ToYieldInstruction();
                yield return sub;
                // sub.Result is read only after the yield above completes, because it is filled
                // when the observable emits.
                Api = new JALRERA.Manager.Api(sub.Result);
                // Storing the uid makes HasUid true for every later Initialize, in this run and in
                // later runs.
                Uid = Api.Token.GetUid();
            }
        }

        /// <summary>
        /// Unity calls Start on the component created by MonoBehaviourTest; OnStart must return
        /// before the finished flag is raised.
        /// </summary>
        private void Start()
        {
            OnStart();
            _isInitialized = true;
        }

        /// <summary>
        /// Required by IMonoBehaviourTest; MonoBehaviourTest polls it to decide when to stop
        /// waiting.
        /// </summary>
        public bool IsTestFinished => _isInitialized;

        /// <summary>
        /// 認証トークンのUid
        /// </summary>
        private string Uid
        {
            // PlayerPrefs.GetString returns an empty string when the key is absent, so Initialize
            // checks HasUid before relying on this value.
            get => PlayerPrefs.GetString(UnitTestUidPlayerPrefsPath);
            set
            {
                PlayerPrefs.SetString(UnitTestUidPlayerPrefsPath, value);
                // Save writes PlayerPrefs out right away, so the uid persists even if the session
                // stops before Unity saves on quit.
                PlayerPrefs.Save();
            }
        }

        private bool HasUid()
        {
            // Only the key's presence is checked; the stored value itself is not examined.
            return PlayerPrefs.HasKey(UnitTestUidPlayerPrefsPath);
        }
    }

    /// <summary>
    /// 認証系APIのテスト
    /// </summary>
    public class Authentication : AllApiTest
    {
        /// <summary>
        /// Registers a fresh user through the non-debug path; the resulting token is not stored, so
        /// the uid reused by the other tests is unchanged.
        /// </summary>
        [UnityTest]
        public IEnumerator NewUserResistAsObservable()
        {
            yield return Initialize();
            // Fully qualified because, inside this test class, the bare name Authentication refers
            // to the test class itself.
            var auth = new _SQ.Scripts.Api.Authentication();
            var api = auth.NewUserResistAsObservable();
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator UserResistedAsObservable()
        {
            yield return Initialize();
            var resist = new _SQ.Scripts.Api.Authentication();
            var resistApi = resist.NewUserResistAsObservable();
            var resistSub = resistApi.ToYieldInstruction();
            yield return resistSub;

            // Passes the registration result from the first request, so this second request runs
            // only after the first has completed.
            var api = resist.UserResistedAsObservable(resistSub.Result);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// 決済系APIのテスト
    /// </summary>
    public class Receipt : AllApiTest
    {
        [UnityTest]
        public IEnumerator SendReceiptAppleAsObservable()
        {
            yield return Initialize();
            // Sends fixed strings as the two receipt arguments; only completion without error is
            // checked.
            var api = Api.Receipt.SendReceiptAppleAsObservable("test", "teset");
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator SendReceiptAndroidAsObservable()
        {
            yield return Initialize();
            // The Android variant takes three string arguments instead of two.
            var api = Api.Receipt.SendReceiptAndroidAsObservable("test", "teset", "test");
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// チェック系
    /// </summary>
    public class Check : AllApiTest
    {
        [UnityTest]
        public IEnumerator LoginBonusCheckAsObservable()
        {
            yield return Initialize();
            // Runs the login-bonus check for the user behind the stored uid.
            var api = Api.Check.LoginBonusCheckAsObservable();
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// 基本データ
    /// </summary>
    public class MasterData : AllApiTest
    {
        [UnityTest]
        public IEnumerator InitializeCheckAsObservable()
        {
            yield return Initialize();
            var api = Api.MasterData.GetMasterDataObservable();
            var sub = api.ToYieldInstruction();
            yield return sub;

            // Logs how many LoginBonus entries the master data holds; if the result or that
            // collection is null, this line throws and the test fails.
            Debug.Log(sub.Result.LoginBonus.Count);
        }
    }

    /// <summary>
    /// Tests the per-category user data endpoints; each is sent a freshly constructed object,
    /// except GetUserDataAsObservable.
    /// </summary>
    public class User : AllApiTest
    {
        /// <summary>
        /// セーブデータ（端末側）をサーバーに送る
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator SaveUserDataAsObservable()
        {
            yield return Initialize();

            // Default-constructed, so the request carries whatever values the BaseData constructor
            // sets.
            BaseData saveUserData = new BaseData();

            var api = Api.User.SaveUserDataAsObservable(saveUserData);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }


        /// <summary>
        /// データベースのセーブデータをサーバーに送る
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator GetUserDataAsObservable()
        {
            yield return Initialize();
            // Passes the save data currently held by Database.Instance rather than a new object,
            // so this test needs that instance to be available.
            var api = Api.User.GetSaveDataAsObservable(Database.Instance.SaveData);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }


        /// <summary>
        /// ユーザー基本情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator BaseUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.BaseUserDataAsObservable(new BaseData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator CharacterUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.CharacterUserDataAsObservable(new UserCharaData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// プレゼント情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator PresentUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.PresentUserDataAsObservable(new UserPresentBoxData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// アイテム情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator ItemUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.ItemUserDataAsObservable(new UserItemData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// 召喚情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator SummonUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.SummonUserDataAsObservable(new UserSummonData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// エリア情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator AreaUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.AreaUserDataAsObservable(new UserAreaData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// 報酬情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator RewardUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.RewardUserDataAsObservable(new UserRewardData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// ゲーム情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator GameUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.GameUserDataAsObservable(new UserGameData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// アンケート情報
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator EnqueteUserDataAsObservable()
        {
            yield return Initialize();

            var api = Api.User.EnqueteUserDataAsObservable(new UserEnqueteData());
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// ランキング
    /// </summary>
    public class Ranking : AllApiTest
    {
        /// <summary>
        /// Character id shared by the three ranking tests, which differ only in ranking type.
        /// </summary>
        private const int CharacterId = 1;

        [UnityTest]
        public IEnumerator GetRankingDataAsObservableDaily()
        {
            yield return Initialize();
            // The third argument is 1 in all three ranking tests.
            var api = Api.Ranking.GetRankingDataAsObservable(CharacterId,
                ApiParam.CustomerRankingType.Daily, 1);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator GetRankingDataAsObservableMonthly()
        {
            yield return Initialize();
            var api = Api.Ranking.GetRankingDataAsObservable(CharacterId,
                ApiParam.CustomerRankingType.Monthly, 1);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator GetRankingDataAsObservableWeekly()
        {
            yield return Initialize();
            var api = Api.Ranking.GetRankingDataAsObservable(CharacterId,
                ApiParam.CustomerRankingType.Weekly, 1);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    public class Resource : AllApiTest
    {
        /// <summary>
        /// キャラクターのバナー
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator CharacterBannersAsObservable()
        {
            yield return Initialize();
            int devilId = 0;
            int devilLevel = 10;

            // Requests banners for devil id 0 at level 10.
            var api = Api.Resource.CharacterBannersAsObservable(devilId, devilLevel);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// ダイアログ用のバナー遷移
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator SaleEventBannersAsObservable()
        {
            yield return Initialize();
            int eventId = 0;
            var api = Api.Resource.SaleEventBannersAsObservable(eventId);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// バナーの画像データ
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator BannerLoadingAsObservable()
        {
            yield return Initialize();
            // This is the four-character string "null", not a null reference, so the call receives
            // a non-empty path.
            var imagePath = "null";
            var api = Api.Resource.BannerLoadingAsObservable(imagePath);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    public class Dia : AllApiTest
    {
        [UnityTest]
        public IEnumerator GetDiaHistoryAsObservable()
        {
            yield return Initialize();
            // Requests the dia history with the argument 1.
            var api = Api.Dia.GetDiaHistoryAsObservable(1);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// セール
    /// </summary>
    public class Sale : AllApiTest
    {
        [UnityTest]
        public IEnumerator GetSalesEventDataAsObservable()
        {
            yield return Initialize();
            var api = Api.Sale.GetSalesEventDataAsObservable(1);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    public class Item : AllApiTest
    {
        [UnityTest]
        public IEnumerator BuyItemDataAsObservable()
        {
            yield return Initialize();
            // Buys item 1, quantity value 1, using the Free buy type.
            BuyItemData buyItemData = new BuyItemData()
            {
                BuyType = BuyType.Free,
                ItemId = 1,
                Value = 1
            };

            var api = Api.Item.BuyItemDataAsObservable(buyItemData);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator UseItemDataAsObservable()
        {
            yield return Initialize();

            // Default-constructed; no fields are set here.
            UseItemData userItemData = new UseItemData();
            var api = Api.Item.UseItemDataAsObservable(userItemData);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }


        /// <summary>
        /// すべてのプレゼント受取
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator GetPresentAllAsObservable()
        {
            yield return Initialize();

            // Receives all presents for the user behind the stored uid, taking no arguments.
            var api = Api.Item.GetPresentAllAsObservable();
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// プレゼントの受取
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator GetPresentAtAsObservable()
        {
            yield return Initialize();
            int presentId = 0;
            // Receives the single present with id 0.
            var api = Api.Item.GetPresentAtAsObservable(presentId);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        /// <summary>
        /// もっと話を聞いてみる購入
        /// </summary>
        /// <returns></returns>
        [UnityTest]
        public IEnumerator BuyPremiumStoryAsObservable()
        {
            yield return Initialize();
            int premiumId = 0;
            var api = Api.Item.BuyPremiumStoryAsObservable(premiumId);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// One test for each GachaType value used here: Dia, Ticket and Free.
    /// </summary>
    public class Gacha : AllApiTest
    {
        [UnityTest]
        public IEnumerator GetGachaDataAsObservableDia()
        {
            yield return Initialize();
            var api = Api.Gacha.GetGachaDataAsObservable(GachaType.Dia);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator GetGachaDataAsObservableTicket()
        {
            yield return Initialize();
            var api = Api.Gacha.GetGachaDataAsObservable(GachaType.Ticket);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator GetGachaDataAsObservableFree()
        {
            yield return Initialize();
            var api = Api.Gacha.GetGachaDataAsObservable(GachaType.Free);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    /// <summary>
    /// ディスパッチ
    /// </summary>
    public class DevilDispatch : AllApiTest
    {
        [UnityTest]
        public IEnumerator GetAreaListAsObservable()
        {
            yield return Initialize();

            // Passes the app's bundle version from AppData as the only request argument.
            var appVer = AppData.APP_BUNDLE_VERSION;

            var api = Api.DevilDispatch.GetAreaListAsObservable(appVer);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator UseItemDataAsObservable()
        {
            yield return Initialize();

            int areaId = 0;

            // Calls BuyAreaDataAsObservable for area id 0.
            var api = Api.DevilDispatch.BuyAreaDataAsObservable(areaId);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator SummonDispatchAsObservable()
        {
            yield return Initialize();
            var summon = new SummonDispatchData()
            {
                AreaId = 0,
                SummonId = 0
            };
            // Sends a list with the single dispatch entry built above, for area 0 and summon 0.
            var dispatch = new List<SummonDispatchData>()
            {
                summon
            };

            var api = Api.DevilDispatch.SummonDispatchAsObservable(dispatch);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator SummonDispatchCompleteAsObservable()
        {
            yield return Initialize();
            int summonId = 0;

            // Completes the dispatch for summon id 0.
            var api = Api.DevilDispatch.SummonDispatchCompleteAsObservable(summonId);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator SummonDispatchAllCompleteAsObservable()
        {
            yield return Initialize();


            // Completes all dispatches at once; this call takes no arguments.
            var api = Api.DevilDispatch.SummonDispatchAllCompleteAsObservable();
            var sub = api.ToYieldInstruction();
            yield return sub;
        }

        [UnityTest]
        public IEnumerator UseDispatchItemAsObservable()
        {
            yield return Initialize();
            int summonId = 0;

            // Uses a dispatch item on summon id 0.
            var api = Api.DevilDispatch.UseDispatchItemAsObservable(summonId);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }

    public class Scenario : AllApiTest
    {
        [UnityTest]
        public IEnumerator UpdateScenarioAsObservable()
        {
            yield return Initialize();
            // Built with the arguments 1 and 0; only completion of the update request is checked.
            UpdateScenario updateScenario = new UpdateScenario(1,0);

            var api = Api.Scenario.UpdateScenarioAsObservable(updateScenario);
            var sub = api.ToYieldInstruction();
            yield return sub;
        }
    }
}
