/*
 * Each ByteBuffer write is read back through a second buffer built on the written bytes. The
 * second test fixes the wire layout: floats and doubles come out big-endian, while the lengths of
 * strings and byte arrays come before their data in little-endian order.
 */
using System;
using BrilaRex;
using Xunit;

public class ByteBufferTests
{
    [Fact]
    public void EachWriteReadsBackThroughANewBuffer()
    {
        ByteBuffer w = new ByteBuffer();
        w.WriteByte(200);
        w.WriteInt(-123456);
        w.WriteShort(65000);
        // 40000 does not fit a signed short, so the second value reads back as 40000 - 65536 =
        // -25536.
        w.WriteShort(40000);
        w.WriteLong(1L << 40);
        w.WriteFloat(1.5f);
        w.WriteDouble(-2.25);
        w.WriteString("héllo");
        w.WriteBytes(new byte[] { 1, 2, 3 });

        ByteBuffer r = new ByteBuffer(w.ToBytes());
        Assert.Equal(200, r.ReadByte());
        Assert.Equal(-123456, r.ReadInt());
        Assert.Equal(65000, r.ReadUShort());
        Assert.Equal((short)-25536, r.ReadShort());
        Assert.Equal(1L << 40, r.ReadLong());
        Assert.Equal(1.5f, r.ReadFloat());
        Assert.Equal(-2.25, r.ReadDouble());
        Assert.Equal("héllo", r.ReadString());
        Assert.Equal(new byte[] { 1, 2, 3 }, r.ReadBytes());
        // Position equal to Length shows that the reads used every written byte.
        Assert.Equal(r.Length(), r.Position());
    }

    [Fact]
    public void FloatsAreByteReversedAndLengthsPrefixTheirData()
    {
        ByteBuffer w = new ByteBuffer();
        w.WriteFloat(1f);
        w.WriteDouble(1d);
        w.WriteString("ab");
        w.WriteBytes(new byte[] { 9 });

        byte[] bytes = w.ToBytes();
        Assert.Equal(new byte[] { 0x3F, 0x80, 0, 0 }, Sub(bytes, 0, 4));
        Assert.Equal(new byte[] { 0x3F, 0xF0, 0, 0, 0, 0, 0, 0 }, Sub(bytes, 4, 8));
        // The string starts at 4 + 8 = 12 with a two-byte length. The byte array's length at 16
        // takes four bytes, so the total is 16 + 4 + 1 = 21.
        Assert.Equal(new byte[] { 2, 0, (byte)'a', (byte)'b' }, Sub(bytes, 12, 4));
        Assert.Equal(new byte[] { 1, 0, 0, 0, 9 }, Sub(bytes, 16, 5));
        Assert.Equal(21, bytes.Length);
    }

    static byte[] Sub(byte[] bytes, int start, int length)
    {
        byte[] part = new byte[length];
        Array.Copy(bytes, start, part, 0, length);
        return part;
    }
}
