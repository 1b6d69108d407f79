using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;
using UnityPlayer;

namespace Game.Tests
{
    /// <summary>Tests of the game's jobs: each starts the game from its first scene against the server stand-in.</summary>
    public abstract class GameFixture : PlayerFixture
    {
        /// <summary>The footer's menu is a static of the game: each test starts on Home, as a new process would.</summary>
        [SetUp]
        public void StartOnHome() => UIManager.MenuIndexProperty.Value = UIManager.Menu.Home;

        /// <summary>Whether an active object of that name or path is on the screen.</summary>
        protected static bool Shows(string nameOrPath) => PlayerLoop.FindGameObject(nameOrPath) != null;

        /// <summary>Runs frames until the object shows; fails the test when it doesn't within the game seconds.</summary>
        protected static void WaitFor(string nameOrPath, float maxSeconds = 30f)
            => Assert.That(PlayerLoop.RunUntil(() => Shows(nameOrPath), maxSeconds), Is.True, nameOrPath + " never showed");

        /// <summary>The uid the game signed in with.</summary>
        protected static string Uid => PlayerPrefs.GetString("LoginUuid");

        /// <summary>Posts to the server stand-in as the game does (a form with the uid), e.g. a mini game's takings.</summary>
        protected static string Post(string path, params string[] fields)
        {
            var form = new Dictionary<string, string> { { "uid", Uid } };
            for (var i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            using (var client = new HttpClient())
                return client.PostAsync(System.Environment.GetEnvironmentVariable("JALRERA_API_URL") + "/" + path, new FormUrlEncodedContent(form))
                             .Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>A player's typed command; fails the test when the host refuses it.</summary>
        protected static void Do(string command)
        {
            var answer = Player.Execute(command);
            Assert.That(answer, Is.Empty, command);
        }

        /// <summary>The text shown by the named object.</summary>
        protected static string TextOf(string nameOrPath)
        {
            var go = PlayerLoop.FindGameObject(nameOrPath);
            Assert.That(go != null, nameOrPath + " is not shown");
            var component = go.GetComponents<Component>().First(c => c.GetType().GetProperty("text", typeof(string)) != null);
            return (string)component.GetType().GetProperty("text", typeof(string)).GetValue(component);
        }

        /// <summary>The start a player makes: title, terms agreed on the first run, Start, until Home has loaded.</summary>
        protected static void StartToHome(bool firstRun = true)
        {
            Start("Initialize");
            if (firstRun)
            {
                WaitFor("btnYes");
                Do("click btnYes");
            }
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtUserID").StartsWith("ID: "), 30f), Is.True, "signed in");
            WaitFor("btnStart"); // shown once the master data is in
            Do("click btnStart");
            Assert.That(PlayerLoop.RunUntil(() => SystemManager.IsDataInitialized, 60f), Is.True, "Home loaded");
        }

        /// <summary>Runs frames until a dialog with that title shows.</summary>
        protected static void WaitForDialog(string title)
            => Assert.That(PlayerLoop.RunUntil(() => Shows("Dialog(Clone)/txtTitle") && TextOf("Dialog(Clone)/txtTitle") == title, 30f), Is.True, title + " never showed");

        /// <summary>A player past the tutorial: signed in, a character contracted on the server, then Start.</summary>
        protected static void StartAfterTutorial(System.Action beforeStart = null)
        {
            Start("Initialize");
            WaitFor("btnYes");
            Do("click btnYes");
            Assert.That(PlayerLoop.RunUntil(() => TextOf("txtUserID").StartsWith("ID: "), 30f), Is.True, "signed in");
            var done = false;
            ApiManager.AuthAsObservable
                .SelectMany(api => api.User.SaveUserDataAsObservable(new BaseData { CharacterId = 1, MoneyLevel = 1, TutorialCompleted = true }))
                .Subscribe(_ => { }, e => Assert.Fail(e.Message), () => done = true);
            Assert.That(PlayerLoop.RunUntil(() => done, 10f), Is.True, "character contracted");
            TutorialManager.CurrentIndex = TutorialManager.Index.Complete;
            beforeStart?.Invoke();
            WaitFor("btnStart"); // shown once the master data is in
            Do("click btnStart");
            Assert.That(PlayerLoop.RunUntil(() => SystemManager.IsDataInitialized, 60f), Is.True, "Home loaded");
        }

        /// <summary>From Home's footer: the character list, that row's detail, then the detail's button (btnAlbum, btnAvatar, btnChange).</summary>
        protected static void FromCharacterDetail(int row, string button)
        {
            Do("click footer/btnDevil");
            WaitFor("CharaListRow(Clone)#" + row);
            Do("click CharaListRow(Clone)/btnContents#" + row);
            WaitFor("CharaDetail(Clone)/" + button);
            Wait(1); // taps count once the detail has opened
            Do("click CharaDetail(Clone)/" + button);
        }

        /// <summary>Answers the day's prompts at Home in their order: the login bonus, tickets, then (count 4) the review.</summary>
        protected static void AnswerTheDaysPrompts(int count = 4)
        {
            foreach (var prompt in new[] { "LoginBonus:btnYes", "HellTicketRecovery:btnYes", "Questionnaire:btnYes", "ReviewRequest:btnNo" }.Take(count))
            {
                WaitForDialog(prompt.Split(':')[0]);
                Do("click " + prompt.Split(':')[1]);
                if (prompt.StartsWith("LoginBonus")) Do("click btnClose");
            }
        }
    }
}
