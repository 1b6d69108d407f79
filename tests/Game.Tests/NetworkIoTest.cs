/*
 * Exercises MultiIo, JsonHelper and AutoConflictManager directly, using the game only where
 * sign-in is needed. Snapshot is the stored type, and its two fields feed the conflict interface.
 * The round-trip test saves, loads and deletes a local file, then saves and loads through Firebase
 * and finally loads a path holding the wrong shape. Firebase answers arrive off the main thread,
 * so those waits spin on flags instead of running the player loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using _SQ.Scripts.Api.Utility;
using Firebase.Database;
using JALRERA.Games;
using JALRERA.Scripts.Network.Conflict;
using JALRERA.Scripts.Network.IO;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;

namespace Game.Tests
{
    /// <summary>The save and load facility as a caller uses it: a local file, the Realtime Database, the server's master data, and two copies settled.</summary>
    public class NetworkIoTest : GameFixture
    {
        [Serializable]
        public class Snapshot : IAutoConflicter
        {
            public byte Priority;
            public long Value;
            /// <summary>
            /// Priority and Value map straight onto the conflict priority and the compared value,
            /// so the tests set conflict outcomes through them.
            /// </summary>
            public byte ConflictPriority => Priority;
            public long ConflictCompare => Value;
        }

        [Test]
        public void LocalFileAndFirebaseRoundTrips()
        {
            var io = new MultiIo<Snapshot>(new Snapshot { Priority = 2, Value = 1234567 })
            {
                LocalPath = Path.Combine(Application.persistentDataPath, "snapshot.bytes"),
                FirebasePath = "users/" + Guid.NewGuid().ToString("N") + "/snapshot"
            };
            Exception error = null;
            io.LoadFromLocal().Subscribe(_ => { }, e => error = e);
            // Before any save there is no file, so the load ends in an error whose message ends ":
            // Not Found".
            Assert.That(error?.Message, Does.EndWith(": Not Found"));

            var saved = 0;
            io.OnLocalSaved.Subscribe(_ => saved++);
            io.SaveToLocal().Subscribe();
            // OnLocalSaved has already fired once on the next line, so the local save completes
            // within the call.
            Assert.That(saved, Is.EqualTo(1));
            // The saved file must not hold the value as plain text.
            Assert.That(File.ReadAllText(io.LocalPath), Does.Not.Contain("1234567"), "not plain text");
            Snapshot loaded = null;
            io.LoadFromLocal().Subscribe(s => loaded = s);
            Assert.That(loaded?.Value, Is.EqualTo(1234567));
            io.DeleteToLocalFile();
            Assert.That(io.IsExitsLocalFile(), Is.False);

            // the database's answers come on a worker thread
            var firebaseSaved = false;
            io.SaveToFirebase().Subscribe(_ => firebaseSaved = true);
            Assert.That(SpinWait.SpinUntil(() => firebaseSaved, 5000), Is.True, "saved to Firebase");
            loaded = null;
            io.LoadFromFirebase().Subscribe(s => loaded = s);
            Assert.That(SpinWait.SpinUntil(() => loaded != null, 5000), Is.True, "loaded from Firebase");
            Assert.That(loaded.Priority, Is.EqualTo(2));
            Assert.That(loaded.Value, Is.EqualTo(1234567));

            // a path that holds a list, not a Snapshot: the load ends in an error
            FirebaseDatabase.DefaultInstance.GetReference(io.FirebasePath).SetRawJsonValueAsync("[1,2]");
            Exception loadError = null;
            io.LoadFromFirebase().Subscribe(_ => { }, e => loadError = e);
            Assert.That(SpinWait.SpinUntil(() => loadError != null, 5000), Is.True, "the error reached the caller");
        }

        [Test]
        public void JsonHelperReadsBackTheListItWrote()
        {
            var json = JsonHelper.ToJson(new[] { new Snapshot { Priority = 1, Value = 5 }, new Snapshot { Priority = 2, Value = 9 } });
            // The result is cast to Snapshot[], and the values must come back in their written
            // order, 5 then 9.
            var read = (Snapshot[])JsonHelper.FromJson<Snapshot>(json);
            Assert.That(read.Select(s => s.Value), Is.EqualTo(new[] { 5L, 9L }));
        }

        [Test]
        public void LoadFromServerGivesTheMasterDataAfterSignIn()
        {
            StartToHome();
            MasterData master = null;
            var completed = false;
            // Any error fails the test at once; the completion flag shows the stream ended.
            new MultiIo<MasterData>(null).LoadFromServer().Subscribe(m => master = m, e => Assert.Fail(e.Message), () => completed = true);
            Assert.That(PlayerLoop.RunUntil(() => completed, 10f), Is.True, "completed");
            // The character with ID 1 must carry the name the server's master data gives it.
            Assert.That(master.Characters.Find(c => c.ID == 1).Name, Is.EqualTo("Aster"));

            Exception error = null;
            // Asking for a string fails because the server answers with master data.
            new MultiIo<string>(null).LoadFromServer().Subscribe(_ => { }, e => error = e);
            Assert.That(PlayerLoop.RunUntil(() => error != null, 10f), Is.True, "a string is not the master data");
        }

        [Test]
        public void ConflictsGoToTheHigherPriorityWithTheLargerValue()
        {
            var high = new Snapshot { Priority = 2, Value = 10 };
            // high is priority 2, value 10. Against (1,7) it wins on both counts and is returned.
            // Against (1,10) the equal values give null. Against (2,7) the equal priorities throw.
            // Against (1,11) the lower priority holds the larger value, which also throws.
            Assert.That(AutoConflictManager<Snapshot>.Compare(high, new Snapshot { Priority = 1, Value = 7 }), Is.SameAs(high));
            Assert.That(AutoConflictManager<Snapshot>.Compare(high, new Snapshot { Priority = 1, Value = 10 }), Is.Null);
            Assert.Throws<AutoConflictManager<Snapshot>.ConflictPriorityEqualExtention>(() => AutoConflictManager<Snapshot>.Compare(high, new Snapshot { Priority = 2, Value = 7 }));
            Assert.Throws<AutoConflictManager<Snapshot>.ConflictPriorityExtention>(() => AutoConflictManager<Snapshot>.Compare(high, new Snapshot { Priority = 1, Value = 11 }));
        }
    }
}
