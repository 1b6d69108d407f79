using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;

namespace Demons
{
    /// <summary>
    /// The first commit's play-mode API tests run in a player that holds the game's managers (their
    /// dialogs need the UI manager), as the game's first scene has them; the server is the stand-in.
    /// </summary>
    [SetUpFixture]
    public class DemonsSetUp
    {
        private static readonly string[] Managers = { "UIManager", "SystemManager", "SoundManager", "AdManager", "AnalyticsManager", "IAPManager" };
        private string _dataPath;

        [OneTimeSetUp]
        public void StartPlayer()
        {
            _dataPath = Path.Combine(Path.GetTempPath(), "jalrera-tests", Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(_dataPath);
            Assembly.Load("Assembly-CSharp");
            PlayerLoop.Reset();
            Prefabs.LoadTable(Path.Combine(AppContext.BaseDirectory, "scenes.json"));
            foreach (var manager in Managers) Prefabs.Build(manager, new[] { "JALRERA.Manager." + manager }, false);
            PlayerLoop.Step();
        }

        [OneTimeTearDown]
        public void StopPlayer()
        {
            PlayerLoop.Reset();
            Directory.Delete(_dataPath, true);
        }
    }
}
