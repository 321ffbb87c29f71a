using System.IO;

namespace BrilaRex
{
    public class DefaultNetWriter
    {
        public BinaryWriter writer;

        public void Reset()
        {
        }

        public byte[] ReadBytesAll()
        {
            return null;
        }
    }
}
