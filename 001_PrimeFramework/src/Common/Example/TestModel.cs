/*
 * Example model with three reactive fields that saves and loads itself through a binary file under
 * the persistent data path. The constructor registers a save validation keyed "Hp" that holds when
 * Hp is 5. Saving and Loading handle the fields in the same fixed order and then pass the open
 * writer or reader to a callback for the rest of the data.
 */
using UniRx;
using System;
using System.IO;
using UnityEngine;
using PrimeFramework.Semantic;

namespace PrimeFramework.Common.Example
{
    [Serializable]
    public class TestModel : ActiveRecord<TestModel>
    {
        /// <summary>
        /// Only the current .Value of each field goes to the file, not its subscribers.
        /// </summary>
        public IntReactiveProperty  Hp    = new IntReactiveProperty();
        public BoolReactiveProperty Bool1 = new BoolReactiveProperty();
        public BoolReactiveProperty Bool2 = new BoolReactiveProperty();

        private readonly Validation<TestModel> _validation = new Validation<TestModel>
                                                             {
                                                                 new Validator<TestModel>
                                                                 {
                                                                     Key = "Hp", Validation = model => model.Hp.Value == 5
                                                                 }
                                                             };

        public TestModel()
        {
            SaveValidations.Add(_validation);
        }

        private static string SavePath
        {
            get { return Path.Combine(Application.persistentDataPath, "TestModel.bytes"); }
        }

        /// <summary>
        /// Writes the reactive fields in declaration order, then the saver's table, to the save file;
        /// Loading reads them back in the same order.
        /// </summary>
        protected override void Saving(Action<BinaryWriter> action)
        {
            // File.Create empties an existing file, so each save replaces the whole content; the
            // stream stays open until the callback has finished.
            using (var writer = new BinaryWriter(File.Create(SavePath)))
            {
                writer.Write(Hp.Value);
                writer.Write(Bool1.Value);
                writer.Write(Bool2.Value);
                action(writer);
            }
        }

        protected override void Loading(Action<BinaryReader> action)
        {
            using (var reader = new BinaryReader(File.OpenRead(SavePath)))
            {
                // File.OpenRead throws if no save exists yet; Hp takes four bytes and each flag
                // one byte, so the callback's data starts at byte 6.
                Hp.Value = reader.ReadInt32();
                Bool1.Value = reader.ReadBoolean();
                Bool2.Value = reader.ReadBoolean();
                action(reader);
            }
        }
    }
}
