/*
 * Keeps a double only as its eight BitConverter bytes, each XORed with a random per-instance byte
 * key, and undoes the XOR on every read of Value; implicit conversions wrap and unwrap plain
 * doubles.
 */
using System;

namespace BrilaRex
{
	[Serializable]
	public class EncryptDouble 
	{
		public static Random random = new Random();
		
		int SECRET_KEY = 0;
		byte []	_value;
		byte[] _convertTempBytes;	
		public EncryptDouble()
		{
			// The key is drawn from 0 to 254, since Next excludes its upper bound.
			SECRET_KEY =  System.Convert.ToByte( random.Next( 0, 255 ) );
		}
		
		public double Value
		{
			get 
			{
				if(_convertTempBytes == null || _convertTempBytes.Length != _value.Length)
					_convertTempBytes = new byte[_value.Length];
				for (int i=0; i< _value.Length; i++)
				{
					// XOR is its own inverse: with key 0x5A, a stored byte 0x65 becomes 0x3F
					// again.
					_convertTempBytes[i] = (byte)( _value[i] ^ SECRET_KEY);
				}
				return BitConverter.ToDouble(_convertTempBytes,0); 
			}
			set 
			{
				byte[] _bytes = BitConverter.GetBytes(value);
				for (int i=0; i< _bytes.Length; i++)
				{
					_bytes[i] = (byte)( _bytes[i] ^ SECRET_KEY);
				}
				_value =  _bytes; 
			}
		}
		
		public static EncryptDouble Get( double v )
		{
			return v;
		}
		
		
		public static implicit operator EncryptDouble(double value)
		{
			return new EncryptDouble { Value = value };
		}	
		public static implicit operator double(EncryptDouble encryptDouble)
		{
			// A null wrapper reads as 0 rather than throwing.
			if(encryptDouble == null)
				return 0;
			else
				return encryptDouble.Value;
		}
		public string ToString(string format)
		{
			return Value.ToString(format);
		}
		public override string ToString()
		{
			return Value.ToString();
		}
		
		
	}
}
