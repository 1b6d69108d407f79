using System;
using System.Collections.Generic;
using System.Net.Http;
using JALRERA.Games;
using JALRERA.Manager;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>Jobs on the Home scene's talks: a new player through the prologue, and the server's grants.</summary>
    public abstract class TalkFixture : GameFixture
    {
        /// <summary>Title to Home, then the prologue as its scenario runs it: the name asked, the devil chosen, the end.</summary>
        protected static void PrologueToHome(string playerName = "Taro", string devil = "Aster")
        {
            StartToHome();
            Do("message prologueTalk InputName");
            WaitFor("inputField");
            Do("type inputField " + playerName);
            Do("click btnYes");
            Wait(1);
            Do("param DevilName " + devil);
            Do("message prologueTalk OnPrologueEnd");
            Assert.That(PlayerLoop.RunUntil(() => UIManager.Footer.gameObject.activeSelf, 10f), Is.True, "prologue ended");
            Wait(1);
        }

        /// <summary>What a mini game's takings post to the server (saveApis/bulkGrantItems) for this player.</summary>
        protected static void Grant(int freeDia, int itemId = 0, int count = 0)
        {
            var uid = TextOf("InitalizeScene/txtUserID").Substring("ID: ".Length);
            var fields = new Dictionary<string, string> { ["uid"] = uid, ["free_dia"] = freeDia.ToString(), ["game_type"] = "1" };
            if (count > 0) fields["GetItems"] = "[{\"ItemId\":" + itemId + ",\"GetCount\":" + count + "}]";
            using (var client = new HttpClient())
            {
                var answer = client.PostAsync(Environment.GetEnvironmentVariable("JALRERA_API_URL") + "/saveApis/bulkGrantItems", new FormUrlEncodedContent(fields)).Result;
                Assert.That(answer.Content.ReadAsStringAsync().Result, Does.Contain("success"));
            }
        }

        /// <summary>A home menu button, as its onClick calls the scene.</summary>
        protected static void Menu(string scene)
        {
            UnityEngine.Object.FindObjectOfType<HomeScene>().OnClickMenu(scene);
            PlayerLoop.Step();
        }
    }
}
