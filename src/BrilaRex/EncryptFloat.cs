/*
 * Stores a float as its four BitConverter bytes, each XORed with a random per-instance byte key,
 * and decodes them on every read of Value.
 */
using System;

namespace BrilaRex
{
	[Serializable]
	public class EncryptFloat 
	{
		public static Random random = new Random();
		
		byte SECRET_KEY = 0;
		byte []	_value;
		byte[] _convertTempBytes;	
		public EncryptFloat()
		{
			SECRET_KEY =  System.Convert.ToByte( random.Next( 0, 255 ) );
		}
		
		public float Value
		{
			get 
			{
				// The decode buffer is kept between reads and reallocated only when it is absent
				// or sized differently from the stored bytes.
				if(_convertTempBytes == null || _convertTempBytes.Length != _value.Length)
					_convertTempBytes = new byte[_value.Length];
				for (int i=0; i< _value.Length; i++)
				{
					_convertTempBytes[i] = (byte)( _value[i] ^ SECRET_KEY);
				}
				return BitConverter.ToSingle(_convertTempBytes,0); 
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
		
		public static EncryptFloat Get( float v )
		{
			return v;
		}
		
		
		public static implicit operator EncryptFloat(float value)
		{
			// The object initializer runs the constructor first, so the key exists before the
			// setter masks the value.
			return new EncryptFloat { Value = value };
		}	
		public static implicit operator float(EncryptFloat encryptFloat)
		{
			return encryptFloat.Value;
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
