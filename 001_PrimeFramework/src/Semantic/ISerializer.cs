/*
 * Describes an object that writes itself to a BinaryWriter and restores itself from a BinaryReader
 * plus a raw byte buffer, identified by a SerializeKey string.
 */
using System.IO;
using UniRx;

namespace PrimeFramework.Semantic
{
    public interface ISerializer
    {
        string SerializeKey { get; }

        /// <summary>
        ///     セーブ処理。暗号化はこのクラス側で行う。
        /// </summary>
        void OnSaveSerialize(BinaryWriter binaryWriter);

        /// <summary>
        ///     ロード処理。
        /// </summary>
        void OnLoadSerialize(BinaryReader binaryReader, byte[] buffer);
    }
}
