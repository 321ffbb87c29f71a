/*
 * Reads Int16 or Int32 values, or all bytes, from a byte array set by Reset.
 */
using System;

namespace BrilaRex
{
    public interface IReader
    {
        void Reset(byte[] bytes, int length);
        byte[] ReadBytesAll();
        void close();
        Int16 ReadInt16();
        Int32 ReadInt32();
    }
}
