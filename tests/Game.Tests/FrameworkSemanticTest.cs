/*
 * Checks the save layer. TestModel saves to TestModel.bytes under persistentDataPath and loads
 * back, including an extra serializer added through Saver. Failed saves and loads come only as
 * OnError. Serializer tables nest, skip a duplicate key on write and skip a missing key on read.
 * The closures given to LambdaSerializer write captured variables and read into them, so the tests
 * can see which keys were actually read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using PrimeFramework.Actor.CommonOperator;
using PrimeFramework.Common.Example;
using PrimeFramework.Semantic;
using UniRx;
using UnityEngine;

namespace Game.Tests
{
    public class FrameworkSemanticTest : PlayerFixture
    {
        private static string SaveFile => Path.Combine(Application.persistentDataPath, "TestModel.bytes");

        [Test]
        public void TestModelSavesToItsFileAndLoadsBackWithTheSaversSerializers()
        {
            var model = Database<TestDatabase>.Instance.TestModel;
            var note = "written";
            // AddSerializableAsObsavable hands over an add callback; the note serializer writes
            // the captured string and reads it back into the same variable.
            model.Saver.AddSerializableAsObsavable().Subscribe(add => add(new LambdaSerializer("note",
                                                                                               writer => writer.Write(note),
                                                                                               (reader, bytes) => note = reader.ReadString())));
            model.Hp.Value = 5;
            model.Bool1.Value = true;
            var saved = false;
            model.SaveAsObservable().Subscribe(_ => saved = true);
            // Saving finishes during Subscribe, so the flag and the file can be checked at once.
            Assert.That(saved && File.Exists(SaveFile));

            // The values are overwritten, so only a real load can bring back 5, true and written.
            model.Hp.Value = 1;
            model.Bool1.Value = false;
            note = null;
            var loaded = false;
            model.LoadAsObservable().Subscribe(_ => loaded = true);
            Assert.That(loaded);
            Assert.That(model.Hp.Value, Is.EqualTo(5));
            Assert.That(model.Bool1.Value, Is.True);
            Assert.That(note, Is.EqualTo("written"));
        }

        [Test]
        public void FailedSaveOrLoadEndsInOnErrorOnly()
        {
            var model = Database<TestDatabase>.Instance.TestModel;
            // Hp 4 fails validation: a ValidationException goes to OnError, the log names the key
            // Hp, and no file is written.
            model.Hp.Value = 4;
            Exception error = null;
            model.SaveAsObservable().Subscribe(_ => { }, e => error = e);
            Assert.That(error, Is.TypeOf<ValidationException>());
            Assert.That(Log, Does.Contain("Error: validate failed key:Hp"));
            Assert.That(File.Exists(SaveFile), Is.False);

            error = null;
            // With no file, Load throws nothing to the caller, and the IOException reaches the
            // observer instead.
            Assert.DoesNotThrow(() => model.LoadAsObservable().Subscribe(_ => { }, e => error = e));
            Assert.That(error, Is.InstanceOf<IOException>(), "a missing file is reported once, to the observer");
        }

        [Test]
        public void SerializerTablesNestAndSkipDuplicateOrMissingKeys()
        {
            var values = new Dictionary<string, int>();
            Func<string, int, ISerializer> entry = (key, value) =>
                new LambdaSerializer(key, w => w.Write(value), (r, bytes) => values[key] = r.ReadInt32());
            var inner = new Serializer("inner") { Serializers = { entry("b", 2) } };
            // The second a (value 9) is skipped on Write with one log line, so the export holds
            // a=1 and the inner table's b=2.
            var outer = new Serializer("outer") { Serializers = { entry("a", 1), inner, entry("a", 9) } };
            outer.Write();
            Assert.That(Log, Has.Exactly(1).Contains("[a] キーは既にあります"));
            var stream = new MemoryStream();
            outer.Export(new BinaryWriter(stream));

            stream.Position = 0;
            var readInner = new Serializer("inner") { Serializers = { entry("b", 0) } };
            // The reading table also lists c, which is not in the stream; it is logged and left
            // unread, so values ends with just a=1 and b=2.
            var reader = new Serializer("outer", new BinaryReader(stream), new List<ISerializer> { entry("a", 0), readInner, entry("c", 0) });
            reader.Read();
            Assert.That(values, Is.EqualTo(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }));
            Assert.That(Log, Has.Exactly(1).Contains("[c]キーが存在しません"));

            var count = 1;
            var nested = new Serializer("nested") { Serializers = { new LambdaSerializer("n", w => w.Write(count), (r, bytes) => count = r.ReadInt32()) } };
            nested.OnSaveSerialize(new BinaryWriter(new MemoryStream()));
            count = 2;
            var again = new MemoryStream();
            // The second save of the same table writes 2, not the 1 from the first save, so
            // reading it back gives 2.
            nested.OnSaveSerialize(new BinaryWriter(again));
            again.Position = 0;
            nested.OnLoadSerialize(new BinaryReader(again), null);
            Assert.That(count, Is.EqualTo(2), "a table saved again writes its new values");

            var actors = new BinaryActorList();
            var information = new ActorCommonInformation("tree", "plant");
            // MultiDictionary keeps both values under the one key, in the order they were added.
            actors.MultiDictionary.Add(information, "x");
            actors.MultiDictionary.Add(information, "y");
            Assert.That(actors.MultiDictionary[information], Is.EqualTo(new[] { "x", "y" }));
        }
    }
}
