/*
 * Gives each test its own persistent-data folder under the temp path and a captured log.
 * StartPlayer points the host at a new GUID-named folder, clears Log and subscribes Record.
 * StopPlayer unsubscribes, resets the player loop and deletes the folder with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Hosting;
using UnityPlayer;

namespace Game.Tests
{
    /// <summary>Each test starts the host on a fresh data folder and records the log.</summary>
    public abstract class PlayerFixture
    {
        protected readonly List<string> Log = new List<string>();
        private string _dataPath;

        [SetUp]
        public void StartPlayer()
        {
            _dataPath = Path.Combine(Path.GetTempPath(), "jalrera-tests", Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(_dataPath);
            Log.Clear();
            Application.logMessageReceived += Record;
        }

        [TearDown]
        public void StopPlayer()
        {
            Application.logMessageReceived -= Record;
            PlayerLoop.Reset();
            Directory.Delete(_dataPath, true);
        }

        /// <summary>
        /// Plain messages are kept as sent. Any other type gets its name as a prefix, so an error
        /// "boom" is stored as "Error: boom".
        /// </summary>
        private void Record(string condition, string stackTrace, LogType type) => Log.Add(type == LogType.Log ? condition : type + ": " + condition);

        protected static void Start(string scene) => Player.Start(scene);

        protected static void Wait(float seconds) => PlayerLoop.Run(seconds);
    }
}
