/*
 * Adapts a pair of delegates to ISerializer, so a single value can be registered without a
 * dedicated class. The key selects this serializer's buffer inside Serializer, so it must be
 * unique among the registered serializers and must match between save and load.
 */
using System.IO;

namespace PrimeFramework.Semantic
{
	/// <summary>
	/// <para>シリアライズのラッパークラスです。</para>
	/// <para>対象が一つしかない場合、こちらを使用してください。</para>
	/// </summary>
	public class LambdaSerializer : ISerializer
	{
		public delegate void Save(BinaryWriter binaryWriter);
		public delegate void Read(BinaryReader binaryReader, byte[] buffer);
		
		private readonly Save _save;
		private readonly Read _read;

		public LambdaSerializer(string key, Save save, Read read)
		{
			SerializeKey = key;
			_save = save;
			_read = read;
		}
		
		public string SerializeKey { get; set; }

		public void OnSaveSerialize(BinaryWriter binaryWriter)
		{
			_save(binaryWriter);
		}

		public void OnLoadSerialize(BinaryReader binaryReader, byte[] buffer)
		{
			_read(binaryReader, buffer);
		}
	}
}
