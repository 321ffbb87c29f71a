using System.IO;

namespace BrilaRex
{
    /// <summary>
    /// Builds one packet at a time; the network clients take it from DefaultNetPool's WriterPool
    /// and write their values in network order themselves.
    /// </summary>
    public class DefaultNetWriter
    {
        private MemoryStream stream = new MemoryStream();
        public BinaryWriter writer;

        public DefaultNetWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Reset()
        {
            writer.Flush();
            stream.SetLength(0);
        }

        public byte[] ReadBytesAll()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }
}
