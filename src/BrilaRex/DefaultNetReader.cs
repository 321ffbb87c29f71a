using System;
using System.IO;

namespace BrilaRex
{
    /// <summary>
    /// Reads one received packet; values come as stored, so the clients turn them from network
    /// order themselves.
    /// </summary>
    public class DefaultNetReader : IReader
    {
        private MemoryStream stream;
        private BinaryReader reader;

        public void Reset(byte[] bytes, int length)
        {
            stream = new MemoryStream(bytes, 0, length);
            reader = new BinaryReader(stream);
        }

        /// <summary>
        /// The bytes not read yet: the payload after the header.
        /// </summary>
        public byte[] ReadBytesAll()
        {
            return reader.ReadBytes((int)(stream.Length - stream.Position));
        }

        public void close()
        {
            reader.Close();
        }

        public Int16 ReadInt16()
        {
            return reader.ReadInt16();
        }

        public Int32 ReadInt32()
        {
            return reader.ReadInt32();
        }
    }
}
