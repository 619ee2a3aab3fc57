/*
 * Reads 32-bit integers and UTF-8 strings in sequence from a byte array, advancing one cursor.
 * Endian picks the byte order and defaults to BIG, the first enum member.
 */
using System.Buffers.Binary;
using System.Text;

namespace PrivetorLab.Util
{
	public enum Endian
	{
		BIG,
		LITTLE
	}

	// reads numbers and UTF-8 text from a byte array
	public class KByteStream
	{
		private readonly byte[] _data;
		private int _pos;

		public KByteStream(byte[] data)
		{
			_data = data;
		}

		public Endian Endian { get; set; }

		public void ReadSkip(int bytes)
		{
			_pos += bytes;
		}

		public int ReadInt()
		{
			// With fewer than four bytes left, the span constructor throws
			// ArgumentOutOfRangeException.
			var span = new System.ReadOnlySpan<byte>(_data, _pos, 4);
			_pos += 4;
			return Endian == Endian.LITTLE ? BinaryPrimitives.ReadInt32LittleEndian(span) : BinaryPrimitives.ReadInt32BigEndian(span);
		}

		// byteLength -1: to the end
		public string ReadString(int byteLength)
		{
			if (byteLength < 0)
			{
				byteLength = _data.Length - _pos;
			}
			string s = Encoding.UTF8.GetString(_data, _pos, byteLength);
			_pos += byteLength;
			return s;
		}
	}
}
