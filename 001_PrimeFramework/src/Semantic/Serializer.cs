/*
 * Keyed container of byte buffers, one per registered ISerializer, with a flat binary format for
 * moving them through a stream. Write and Read dispatch each serializer by its SerializeKey, while
 * Import and Export move the whole dictionary in or out. Because Serializer is itself an
 * ISerializer, one Serializer can be registered inside another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrimeFramework.Utilities.Io;
using UnityEngine;

namespace PrimeFramework.Semantic
{
	public class Serializer : ICloneable, ISerializer
	{
		public string SerializeKey { get; private set; }
		public List<ISerializer> Serializers = new List<ISerializer>();
		private readonly Dictionary<string, byte[]> _buffers = new Dictionary<string, byte[]>();
		
		public Serializer(string key)
		{
			SerializeKey = key;
		}

		public Serializer(string key, BinaryReader reader, List<ISerializer> serializers)
		{
			SerializeKey = key;
			Serializers = serializers;
			Import(reader);
		}

		public Dictionary<string, byte[]> Buffers
		{
			get { return _buffers; }
		}

		public void Write()
		{
			Serializers.ForEach(Write);
		}

		public void Read()
		{
			Serializers.ForEach(Read);
		}

		private void Write(ISerializer io)
		{
			// Duplicate keys are logged and skipped, so the first serializer with a given key
			// wins.
			if (Buffers.ContainsKey(io.SerializeKey))
			{
				Debug.LogError(string.Format("書き込みに失敗しました。[{0}] キーは既にあります。", io.SerializeKey));
				return;
			}
			var buffer = IoBinary.BinaryWrite(io.OnSaveSerialize);
			Buffers.Add(io.SerializeKey, buffer);
		}

		private void Read(ISerializer io)
		{		
			if (!Buffers.ContainsKey(io.SerializeKey))
			{
				Debug.LogError(string.Format("読み込みに失敗しました。[{0}]キーが存在しません。", io.SerializeKey));
				return;
			}
			var buffer = Buffers[io.SerializeKey];
			IoBinary.BinaryRead(buffer, dataReader =>
			{
				io.OnLoadSerialize(dataReader, buffer);
			});
		}

		public object Clone()
		{
			var clone = new Serializer(SerializeKey);
			// The clone shares the same byte arrays rather than copies of them, and Serializers is
			// not carried over.
			foreach (var key in Buffers.Keys)
			{
				clone.Buffers.Add(key, Buffers[key]);
			}
			return clone;
		}

		public void Import(BinaryReader reader)
		{
			var count = reader.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				// A later entry with the same key overwrites the earlier one through the indexer.
				Buffers[reader.ReadString()] = reader.ReadBytes(reader.ReadInt32());
			}
		}

		public void Export(BinaryWriter writer)
		{
			//エントリ数
			writer.Write(Buffers.Count);

			// Example: entries a (3 bytes) and b (0 bytes) produce Int32 2, then the string a,
			// Int32 3 and three bytes, then the string b and Int32 0.
			foreach (var key in Buffers.Keys)
			{
				//キー
				writer.Write(key);
				var buffer = Buffers[key];
				writer.Write(buffer.Length);
				writer.Write(buffer);
			}
		}

		public void OnSaveSerialize(BinaryWriter binaryWriter)
		{
			// Clearing first lets the same instance save again without every key being rejected as
			// a duplicate.
			Buffers.Clear();
			Write();
			Export(binaryWriter);
		}

		public void OnLoadSerialize(BinaryReader binaryReader, byte[] buffer)
		{
			Import(binaryReader);
			Read();
		}
	}
}
