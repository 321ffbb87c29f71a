/*
 * Masks an int by XORing it with a random per-instance key from 0 to 254, so only the low byte of
 * the stored value differs from the real one; equality, hashing and text all use the unmasked
 * Value.
 */
using System;

namespace BrilaRex
{
	[Serializable]
	public class EncryptInt 
	{//int的加密类，有点乱，凑活用吧
		public static Random random = new Random();
		
		int INT_SECRET_KEY = 1;
		int _value = 1;
		public EncryptInt()
		{
			INT_SECRET_KEY =  random.Next( 0, 255 ) ;
		}
		
		public int Value
		{
			get { return _value ^ INT_SECRET_KEY; }
			set { _value = value ^ INT_SECRET_KEY; }
		}
		
		public static EncryptInt Get( int v )
		{
			return v;
		}
		
		
		public static implicit operator EncryptInt(int value)
		{
			return new EncryptInt { Value = value };
		}	
		public static implicit operator int(EncryptInt encryptInt)
		{
			return encryptInt.Value;
		}
		public static bool operator ==(EncryptInt _a, EncryptInt _b)
		{
			// Two nulls are equal and a null never equals an instance; otherwise differing keys do
			// not matter, because decoded values are compared.
			if (ReferenceEquals(_a, null) || ReferenceEquals(_b, null))
				return ReferenceEquals(_a, _b);
			return (_a.Value == _b.Value);
		}
		
		public static bool operator !=(EncryptInt _a , EncryptInt _b)
		{
			return !(_a == _b);
		}
		public override bool Equals(object obj)
		{
			EncryptInt other = obj as EncryptInt;
			return !ReferenceEquals(other, null) && Value.Equals ( other.Value );
		}
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
		public string ToString( string format )
		{
			return Value.ToString( format );
		}
		public override string ToString()
		{
			return Value.ToString();
		}
		
		
	}
}
