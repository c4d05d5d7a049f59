using System;

namespace RALMEDEX.DASLib.Utility
{
	/// <summary>
	/// A Double in a packet's payload: its 8 bytes, most significant first, like the Int64 layout.
	/// </summary>
	public static class ByteConvertor
	{
		public static void Convert(byte[] data, int offset, out Double value)
		{
			Int64 bits = 0;
			for (int i = 0; i < 8; i++)
			{
				bits = (bits << 8) | data[offset + i];
			}
			value = BitConverter.Int64BitsToDouble(bits);
		}

		public static byte[] ToByteArray(Double value)
		{
			Int64 bits = BitConverter.DoubleToInt64Bits(value);
			byte[] data = new byte[8];
			for (int i = 7; i >= 0; i--)
			{
				data[i] = (byte)(bits & 0xff);
				bits >>= 8;
			}
			return data;
		}
	}
}
