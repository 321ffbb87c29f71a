using System;

namespace BrilaRex
{
    public class DefaultNetReader : IReader
    {
        public void Reset(byte[] bytes, int length)
        {
        }

        public byte[] ReadBytesAll()
        {
            return null;
        }

        public void close()
        {
        }

        public Int16 ReadInt16()
        {
            return 0;
        }

        public Int32 ReadInt32()
        {
            return 0;
        }
    }
}
