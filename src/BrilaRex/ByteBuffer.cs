/*
 * Binary packet buffer over a MemoryStream, used for network messages. A buffer built with no
 * data, or with null, is write-only; one built from bytes is read-only and reads from position 0.
 * Integers use BinaryWriter's byte order, floats and doubles have their bytes reversed, strings
 * get a two-byte length prefix and byte arrays a four-byte one; each Read method mirrors its
 * Write.
 */
using System;
using System.IO;
using System.Text;
using LuaInterface;

namespace BrilaRex {
	/// <summary>
	/// 数据交互的数据包
	/// </summary>
	public class ByteBuffer
	{
		MemoryStream stream = null;
		BinaryWriter writer = null;
		BinaryReader reader = null;
		
		public ByteBuffer() {
			stream = new MemoryStream();
			writer = new BinaryWriter(stream);
		}
		
		public ByteBuffer(byte[] data) {
			if (data != null) {
				stream = new MemoryStream(data);
				reader = new BinaryReader(stream);
			}
			else {
				stream = new MemoryStream();
				writer = new BinaryWriter(stream);
			}
		}
		
		public void Close()
		{
			if (writer != null) writer.Close();
			if (reader != null) reader.Close();
			
			stream.Close();
			writer = null;
			reader = null;
			stream = null;
		}
		
		public void WriteByte(byte v) {
			writer.Write(v);
		}
		
		public void WriteInt(int v) {
			writer.Write(v);
		}
		
		public void WriteShort(UInt16 v) {
			writer.Write(v);
		}
		
		public void WriteLong(long v) {
			writer.Write(v);
		}
		
		public void WriteFloat(float v) {
			byte[] temp = BitConverter.GetBytes(v);
			// Reversing and rebuilding the value puts its bytes in the stream in the opposite
			// order to BinaryWriter's own; ReadFloat reverses them back.
			Array.Reverse (temp);
			writer.Write(BitConverter.ToSingle(temp, 0));
		}
		
		public void WriteDouble(double v) {
			byte[] temp = BitConverter.GetBytes(v);
			Array.Reverse(temp);
			writer.Write(BitConverter.ToDouble(temp, 0));
		}
		
		public void WriteString(string v) {
			byte[] bytes = Encoding.UTF8.GetBytes(v);
			// The prefix is a UInt16, so it covers encoded lengths 0 to 65535; "ab" is written as
			// bytes 2, 0, 97, 98.
			writer.Write((UInt16)bytes.Length);
			writer.Write(bytes);
		}

		/// <summary>
		/// No length prefix, unlike WriteBytes, so the reader must already know the count.
		/// </summary>
		public void putBytes(byte[] v) {
			writer.Write(v);
		}

		public void WriteBytes(byte[] v) {
			writer.Write(v.Length);
			writer.Write(v);
		}
		
		public void WriteBuffer(LuaByteBuffer strBuffer)
		{
			WriteBytes(strBuffer.buffer);
		}
		
		public byte ReadByte() {
			return reader.ReadByte();
		}
		
		public long Length() {
			return reader.BaseStream.Length;
		}
		
		public long Position() {
			return reader.BaseStream.Position;
		}
		
		public void ResetPositon()
		{
			reader.BaseStream.Position = 0;
		}
		
		public int ReadInt() {
			return reader.ReadInt32();
		}
		
		public UInt16 ReadUShort() {
			// Reinterprets a signed read, so bytes 0xFF, 0xFF give 65535.
			return (UInt16)reader.ReadInt16();
		}
		
		public short ReadShort() {
			return reader.ReadInt16();
		}
		
		public long ReadLong() {
			return reader.ReadInt64();
		}
		
		public float ReadFloat() {
			byte[] temp = BitConverter.GetBytes(reader.ReadSingle());
			Array.Reverse(temp);
			return BitConverter.ToSingle(temp, 0);
		}
		
		public double ReadDouble() {
			byte[] temp = BitConverter.GetBytes(reader.ReadDouble());
			Array.Reverse(temp);
			return BitConverter.ToDouble(temp, 0);
		}
		
		public string ReadString() {
			UInt16 len = ReadUShort();
			byte[] buffer = reader.ReadBytes(len);
			return Encoding.UTF8.GetString(buffer);
		}
		
		public byte[] ReadBytes() {
			int len = ReadInt();
			return reader.ReadBytes(len);
		}
		
		public byte[] GetBytes() {
			return stream.ToArray();
		}
	
		public LuaByteBuffer ReadBuffer()
		{
			// Returns the whole stream regardless of the read position.
			byte[] bytes= this.GetBytes();
			return new LuaByteBuffer(bytes);
		}
		
		public LuaByteBuffer ReadBuffer(int start)
		{
			byte[] bytes=this.ReadBytes(start);
			return new LuaByteBuffer(bytes);
		}
		
		public byte[] ReadBytes( int start)
		{
			// Reads Length minus start bytes from the current position; with Length 10, start 4
			// and position 4 it returns the last 6 bytes.
			return reader.ReadBytes((int)reader.BaseStream.Length - start);
		}
		
		public byte[] ToBytes() {
			writer.Flush();
			return stream.ToArray();	
		}
		
		
		public void Flush() {
			writer.Flush();
		}
	}
}
