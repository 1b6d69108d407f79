using System;
using System.IO;

namespace PrimeFramework.Utilities.Io
{
    /// <summary>
    /// Writes to and reads from byte buffers through binary writers and readers.
    /// </summary>
    public static class IoBinary
    {
        /// <summary>
        /// Returns the bytes that the action wrote.
        /// </summary>
        public static byte[] BinaryWrite(Action<BinaryWriter> action)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    action(writer);
                    writer.Flush();
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Hands the action a reader over the given bytes.
        /// </summary>
        public static void BinaryRead(byte[] buffer, Action<BinaryReader> action)
        {
            using (var reader = new BinaryReader(new MemoryStream(buffer)))
            {
                action(reader);
            }
        }
    }
}
