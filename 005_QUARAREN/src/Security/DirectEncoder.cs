/*
 * Scrambles a byte array into a new array of the same length. Several settings depend on the
 * inherited SecurityLevel: the key, which also depends on input length, the shifted S-box, the
 * per-byte offset formulas, how many times each byte goes through the S-box, and the sequence of
 * position swaps. Encode runs these stages in a fixed order and uses small private helpers for
 * table lookups, reads of earlier output bytes and swaps. The sBox field is shared state: Encode
 * sets it before any lookup, so lookups only have meaning inside an Encode call. Each byte's
 * offset depends only on plain bytes already consumed and output bytes already written, which is
 * what allows the bytes to be recovered one at a time from the front.
 */
namespace QUARAREN.Security
{
	/// <summary>
	/// Scrambles data with the keys and S-BOX of the security level, so that DirectDecoder restores it.
	/// </summary>
	public class DirectEncoder :SecurityEncoder
	{
		/// <summary>
		/// Working table that Substitute reads. It is set at the start of every Encode call and
		/// shifted by key bytes for Medium and High. Because it is an instance field, all calls on
		/// one instance share it.
		/// </summary>
		private byte[] sBox;

		/// <summary>
		/// The level is handed to the SecurityEncoder base. Encode reads it back through the
		/// inherited SecurityLevel, and that value picks the key length, the table shifts, the
		/// formula set, the number of S-box passes and the swap sequence.
		/// </summary>
		public DirectEncoder( SecurityLevel defaultSecurityLevel ) : base( defaultSecurityLevel ){}

		/// <summary>
		/// Fixed 256-entry table, one entry per byte value, that Encode takes as its starting
		/// S-box. Substitute and the shifting loops index it with every byte value from 0 to 255,
		/// so its length has to stay 256.
		/// </summary>
		private readonly byte [] baseSBox = { 0x33,0xBD,0x01,0xBB,0x49,0x64,0x57,0x3A,
											  0xED,0x0F,0xAB,0x66,0x1F,0x98,0xEB,0x5F,
											  0x14,0x1B,0xFD,0x6D,0x2E,0xB2,0x06,0xD0,
											  0x37,0x82,0xFE,0x86,0xE6,0xE2,0xEC,0xC8,
											  0xD4,0x0B,0xAA,0x43,0x96,0xE1,0xB1,0x54,
											  0x8B,0x2B,0xCC,0x71,0x30,0x28,0xC7,0x51,
											  0x04,0xFB,0x11,0x59,0xB4,0x07,0x2C,0xBF,
											  0x47,0x92,0x41,0x84,0xBC,0xDA,0x26,0xDB,
											  0x62,0x6B,0xCE,0xF0,0x9A,0xFC,0xAF,0x58,
											  0x70,0xB3,0x88,0x4D,0x5E,0x6C,0x5C,0x55,
											  0x0C,0x34,0xB0,0x13,0x29,0xE4,0xA6,0xC3,
											  0x24,0x4B,0x8D,0x0D,0xC9,0x22,0xD1,0x93,
											  0xBE,0x6E,0x3C,0x9B,0xDC,0x8F,0xCA,0xE3,
											  0x39,0x4C,0x48,0xAC,0x4F,0xBA,0x12,0x1C,
											  0x9C,0x75,0x56,0xFF,0x9D,0x02,0xF3,0xEE,
											  0x85,0x7B,0x61,0x65,0x8E,0xD7,0x67,0xD3,
											  0xD2,0x40,0xE0,0xDD,0xC6,0x10,0x21,0xF1,
											  0x1E,0xC0,0xCF,0xA0,0x8A,0xE9,0xB6,0x50,
											  0x25,0x27,0x74,0x5A,0x17,0xC5,0xA8,0xCB,
											  0x52,0x08,0x3B,0x0A,0x2D,0xE8,0xB9,0x5B,
											  0xF6,0x46,0x63,0x6F,0x38,0x36,0xC4,0x91,
											  0x7C,0x68,0x19,0x9E,0xDE,0x35,0xF9,0x9F,
											  0x87,0xAE,0xD6,0x69,0x15,0xD8,0xB5,0xF7,
											  0xD5,0x77,0x18,0x42,0xA4,0xF2,0x7A,0x79,
											  0x81,0xA7,0xA1,0x4A,0xA2,0xC1,0x99,0xF8,
											  0x53,0x3F,0xAD,0xC2,0x16,0x8C,0x90,0xCD,
											  0xF4,0x45,0x1D,0xFA,0x78,0xF5,0x76,0xDF,
											  0x7D,0x32,0x97,0x83,0x73,0x7F,0x44,0x2F,
											  0x2A,0xD9,0x4E,0xEA,0x23,0xB7,0xE5,0x3D,
											  0x3E,0xA3,0x20,0x09,0xA5,0xB8,0xE7,0x05,
											  0x1A,0x5D,0x94,0x72,0x7E,0x80,0x89,0x95,
											  0x00,0x0E,0xA9,0x03,0x6A,0x31,0xEF,0x60 };

		/// <summary>
		/// Scrambles the data; the reverse of DirectDecoder.Encode, step by step in reverse order.
		/// </summary>
		/// <param name="bytesToEncode"></param>
		/// <returns></returns>
		public override byte[] Encode( byte[] bytesToEncode )
		{
			// The output has exactly the input's length, with no header or padding. A 0-length
			// input skips both loops and every swap, and comes back as an empty array. A null
			// input throws here, on the Length read.
			byte[] encode = new byte[bytesToEncode.Length];

			// Stays null until the level switch below assigns it.
			byte[] key = null;
			// Position of the key byte used for the current input byte. It wraps to 0 when it
			// reaches the key's length.
			int keyIndex = 0;

			#region 보안레벨에 따른 기본키 선정
			// Only High, Medium and Low have cases. Any other SecurityLevel value leaves key null,
			// and the key[1] read after this switch then throws NullReferenceException, so callers
			// must use one of these three levels.
			switch ( SecurityLevel )
			{
				case SecurityLevel.High :
					// The key is chosen by input length. Lengths 1 to 7 each have their own array,
					// and every other length falls to default. For a 12-byte High input, the
					// 10-byte default key is used as key[0] to key[9], then key[0] and key[1]
					// again.
					switch ( bytesToEncode.Length )
					{
						case 1 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 2 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 3 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 4 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 5 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 6 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 7 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						// Default covers length 0 and every length of 8 or more.
						default :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
					}
					break;
				// Medium keys are 8 bytes long, so the key index wraps after every 8 input bytes.
				// Medium also reads key[1] below as the table shift.
				case SecurityLevel.Medium :
					switch ( bytesToEncode.Length )
					{
						case 1 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 2 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 3 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 4 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 5 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 6 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 7 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						default :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
							break;
					}
					break;
				// Low keys are 6 bytes long, so the key index wraps after every 6 input bytes.
				case SecurityLevel.Low :
					switch ( bytesToEncode.Length )
					{
						case 1 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 2 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 3 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 4 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 5 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 6 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						case 7 :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
						default :
							key = new byte [] { 0x00,0x00,0x00,0x00,0x00,0x00};
							break;
					}
					break;
			}
			#endregion

			// The built-in table is the starting point. Substitute reads through sBox, so every
			// lookup below sees whatever the next loops write into it.
			sBox = baseSBox;
			// The weight for the first table shift is the second key byte. Every key here has 6, 8
			// or 10 bytes, so index 1 is always in range.
			byte weight = key[1];

			#region S-BOX생성
			// Low leaves the table unshifted. Medium and High shift every entry before any byte is
			// encoded, so the same input gives different output once the key bytes differ.
			if ( SecurityLevel != SecurityLevel.Low )
			{
				// Each of the 256 entries is shifted with byte wrap-around. An entry of 0xF0 with
				// a weight of 0x20 gives 0x110, which the cast stores as 0x10.
				for ( int i = 0; i < 256; i++ )
				{
					sBox[i] = (byte)( baseSBox[i] + weight );
				}

				// Sits inside the non-Low branch, so only High reaches it, after the shift it
				// shares with Medium.
				if ( SecurityLevel == SecurityLevel.High )
				{
					// High takes a second weight from key[3], which its 10-byte keys always have,
					// and shifts the table again. Medium stops after one shift.
					weight = key[3];
					for ( int i = 0; i < 256; i++ )
					{
						sBox[i] = (byte)( baseSBox[i] + weight );
					}
				}
			}
			#endregion

			// Holds the previous plain byte, not the previous output byte. It starts at 0, so the
			// first byte's selector comes from key[0] alone; after that, every selector also
			// depends on the plain byte before it.
			byte lastbyteToEncode = 0;
			// Each pass writes encode[i] from four things: the plain byte at i, the current key
			// byte, the previous plain byte, and, for High and Medium only, one output byte
			// written 1 to 4 places earlier.
			for ( int i = 0; i < bytesToEncode.Length; i++ )
			{
				// keyIndex is also wrapped at the bottom of the loop, so at this point it is
				// already below key.Length.
				if( keyIndex >= key.Length ) keyIndex = 0;

				// High and Medium share the table of offset formulas below. Low has its own table,
				// in which the offset is a constant alone.
				switch ( SecurityLevel )
				{
					case SecurityLevel.High :
					case SecurityLevel.Medium :
						// High and Medium share one table; they differ only in how the key byte selects its row.
						byte selector = SecurityLevel == SecurityLevel.High
							? (byte)(Substitute( (byte)(Substitute( (byte)(key [ keyIndex ] + lastbyteToEncode) ) + lastbyteToEncode) ) + lastbyteToEncode)
							: Substitute( (byte)(key[keyIndex] + lastbyteToEncode) );
						// The labels run from 000 to 255 in order and cover every byte value, so
						// every selector has a case and encode[i] is always written. In C#, a
						// leading zero does not make a literal octal, so 010 is ten. Each case
						// adds or subtracts a fixed constant. It then adds or subtracts either an
						// earlier output byte or that byte's S-box image, read through TryGetByte
						// at a fixed distance of 1 to 4 back.
						switch ( selector )
						{
							// Worked case at i = 0: TryGetByte(0, -4) returns 0, so the result is
							// the plain byte minus 0xD5 minus Substitute(0). The int result may be
							// negative before the (byte) cast, and the cast keeps only its low
							// eight bits.
							case 000: encode[i] = (byte)( bytesToEncode[i] - 0xD5 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 001: encode[i] = (byte)( bytesToEncode[i] - 0x85 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							// Worked case with a raw neighbour: at i = 3, with encode[2] = 0x40
							// and a plain 0x10, the sum is 0x10 - 0xC8 - 0x40 = -248, which the
							// cast stores as 0x08.
							case 002: encode[i] = (byte)( bytesToEncode[i] - 0xC8 - TryGetByte( i, i - 1, encode ) ); break;
							case 003: encode[i] = (byte)( bytesToEncode[i] + 0x5B - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							// Look-back of 3: at i = 1 or 2 the index is negative, so encode[0] is
							// used. At i = 3 the index is 0, which also gives encode[0]. From then
							// on it is encode[i - 3].
							case 004: encode[i] = (byte)( bytesToEncode[i] + 0x2D - TryGetByte( i, i - 3, encode ) ); break;
							case 005: encode[i] = (byte)( bytesToEncode[i] - 0x4C + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							// At i = 1 the look-back index is -1, so TryGetByte returns encode[0].
							// At i = 0 it returns 0, because nothing has been written yet.
							case 006: encode[i] = (byte)( bytesToEncode[i] - 0x1B + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 007: encode[i] = (byte)( bytesToEncode[i] + 0x0A + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 008: encode[i] = (byte)( bytesToEncode[i] + 0xE4 - TryGetByte( i, i - 4, encode ) ); break;
							case 009: encode[i] = (byte)( bytesToEncode[i] + 0x64 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 010: encode[i] = (byte)( bytesToEncode[i] + 0x2C - TryGetByte( i, i - 2, encode ) ); break;
							// Adding the previous output byte: at i = 5, with a plain 0x20 and
							// encode[4] = 0xC0, 0x20 - 0xB2 + 0xC0 = 0x2E, so no wrap is needed.
							case 011: encode[i] = (byte)( bytesToEncode[i] - 0xB2 + TryGetByte( i, i - 1, encode ) ); break;
							case 012: encode[i] = (byte)( bytesToEncode[i] - 0xF6 - TryGetByte( i, i - 4, encode ) ); break;
							case 013: encode[i] = (byte)( bytesToEncode[i] - 0xE9 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 014: encode[i] = (byte)( bytesToEncode[i] + 0x33 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							// The sum can pass 255 before the cast. A plain 0xF0 plus 0xA7 is
							// already 0x197, and the cast drops the carry, so the result is
							// effectively taken modulo 256.
							case 015: encode[i] = (byte)( bytesToEncode[i] + 0xA7 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 016: encode[i] = (byte)( bytesToEncode[i] - 0xB7 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 017: encode[i] = (byte)( bytesToEncode[i] + 0x54 - TryGetByte( i, i - 4, encode ) ); break;
							// Uses the raw earlier byte rather than its S-box image. Whether a
							// case goes through Substitute is fixed case by case, so running a
							// case backwards needs the same per-case choice.
							case 018: encode[i] = (byte)( bytesToEncode[i] + 0xA7 + TryGetByte( i, i - 2, encode ) ); break;
							case 019: encode[i] = (byte)( bytesToEncode[i] + 0xE3 - TryGetByte( i, i - 3, encode ) ); break;
							case 020: encode[i] = (byte)( bytesToEncode[i] + 0xCE - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 021: encode[i] = (byte)( bytesToEncode[i] - 0x53 - TryGetByte( i, i - 4, encode ) ); break;
							case 022: encode[i] = (byte)( bytesToEncode[i] - 0x3D - TryGetByte( i, i - 4, encode ) ); break;
							case 023: encode[i] = (byte)( bytesToEncode[i] + 0x6A + TryGetByte( i, i - 1, encode ) ); break;
							case 024: encode[i] = (byte)( bytesToEncode[i] - 0xC4 + TryGetByte( i, i - 2, encode ) ); break;
							case 025: encode[i] = (byte)( bytesToEncode[i] - 0x90 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 026: encode[i] = (byte)( bytesToEncode[i] + 0x40 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 027: encode[i] = (byte)( bytesToEncode[i] - 0x52 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 028: encode[i] = (byte)( bytesToEncode[i] - 0x7A - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 029: encode[i] = (byte)( bytesToEncode[i] - 0x64 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							// Adding 0xFE is the same, modulo 256, as subtracting 2, so this case
							// equals the plain byte minus 2 minus encode[i - 1].
							case 030: encode[i] = (byte)( bytesToEncode[i] + 0xFE - TryGetByte( i, i - 1, encode ) ); break;
							case 031: encode[i] = (byte)( bytesToEncode[i] + 0x70 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 032: encode[i] = (byte)( bytesToEncode[i] + 0x24 - TryGetByte( i, i - 4, encode ) ); break;
							case 033: encode[i] = (byte)( bytesToEncode[i] - 0x93 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 034: encode[i] = (byte)( bytesToEncode[i] + 0x30 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 035: encode[i] = (byte)( bytesToEncode[i] - 0x48 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 036: encode[i] = (byte)( bytesToEncode[i] - 0x06 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 037: encode[i] = (byte)( bytesToEncode[i] + 0x87 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 038: encode[i] = (byte)( bytesToEncode[i] + 0x6B - TryGetByte( i, i - 2, encode ) ); break;
							case 039: encode[i] = (byte)( bytesToEncode[i] - 0x09 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 040: encode[i] = (byte)( bytesToEncode[i] - 0xF5 - TryGetByte( i, i - 1, encode ) ); break;
							case 041: encode[i] = (byte)( bytesToEncode[i] - 0xEA + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 042: encode[i] = (byte)( bytesToEncode[i] - 0x97 + TryGetByte( i, i - 4, encode ) ); break;
							case 043: encode[i] = (byte)( bytesToEncode[i] - 0xD2 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 044: encode[i] = (byte)( bytesToEncode[i] + 0x1E + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 045: encode[i] = (byte)( bytesToEncode[i] + 0x90 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 046: encode[i] = (byte)( bytesToEncode[i] + 0x73 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 047: encode[i] = (byte)( bytesToEncode[i] + 0x57 - TryGetByte( i, i - 1, encode ) ); break;
							case 048: encode[i] = (byte)( bytesToEncode[i] + 0x20 + TryGetByte( i, i - 2, encode ) ); break;
							case 049: encode[i] = (byte)( bytesToEncode[i] - 0x61 + TryGetByte( i, i - 2, encode ) ); break;
							case 050: encode[i] = (byte)( bytesToEncode[i] - 0x92 + TryGetByte( i, i - 4, encode ) ); break;
							case 051: encode[i] = (byte)( bytesToEncode[i] + 0x38 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 052: encode[i] = (byte)( bytesToEncode[i] + 0x7D + TryGetByte( i, i - 4, encode ) ); break;
							case 053: encode[i] = (byte)( bytesToEncode[i] - 0xA5 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 054: encode[i] = (byte)( bytesToEncode[i] - 0x42 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 055: encode[i] = (byte)( bytesToEncode[i] - 0x86 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 056: encode[i] = (byte)( bytesToEncode[i] + 0xA5 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 057: encode[i] = (byte)( bytesToEncode[i] - 0xFA + TryGetByte( i, i - 2, encode ) ); break;
							case 058: encode[i] = (byte)( bytesToEncode[i] - 0x17 + TryGetByte( i, i - 2, encode ) ); break;
							case 059: encode[i] = (byte)( bytesToEncode[i] + 0x9B - TryGetByte( i, i - 4, encode ) ); break;
							case 060: encode[i] = (byte)( bytesToEncode[i] + 0x0C - TryGetByte( i, i - 2, encode ) ); break;
							case 061: encode[i] = (byte)( bytesToEncode[i] + 0x0C + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 062: encode[i] = (byte)( bytesToEncode[i] + 0x4C + TryGetByte( i, i - 3, encode ) ); break;
							case 063: encode[i] = (byte)( bytesToEncode[i] - 0x25 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 064: encode[i] = (byte)( bytesToEncode[i] - 0x08 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 065: encode[i] = (byte)( bytesToEncode[i] + 0x4C - TryGetByte( i, i - 1, encode ) ); break;
							case 066: encode[i] = (byte)( bytesToEncode[i] + 0xFA - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 067: encode[i] = (byte)( bytesToEncode[i] - 0x5D + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 068: encode[i] = (byte)( bytesToEncode[i] + 0x1F - TryGetByte( i, i - 1, encode ) ); break;
							case 069: encode[i] = (byte)( bytesToEncode[i] - 0x06 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 070: encode[i] = (byte)( bytesToEncode[i] + 0x17 - TryGetByte( i, i - 4, encode ) ); break;
							case 071: encode[i] = (byte)( bytesToEncode[i] - 0x5E + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 072: encode[i] = (byte)( bytesToEncode[i] + 0x20 + TryGetByte( i, i - 3, encode ) ); break;
							case 073: encode[i] = (byte)( bytesToEncode[i] + 0xC2 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 074: encode[i] = (byte)( bytesToEncode[i] - 0x84 + TryGetByte( i, i - 4, encode ) ); break;
							case 075: encode[i] = (byte)( bytesToEncode[i] + 0x02 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 076: encode[i] = (byte)( bytesToEncode[i] - 0xFB + TryGetByte( i, i - 2, encode ) ); break;
							case 077: encode[i] = (byte)( bytesToEncode[i] - 0x50 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 078: encode[i] = (byte)( bytesToEncode[i] - 0x41 - TryGetByte( i, i - 1, encode ) ); break;
							case 079: encode[i] = (byte)( bytesToEncode[i] + 0x63 + TryGetByte( i, i - 1, encode ) ); break;
							case 080: encode[i] = (byte)( bytesToEncode[i] + 0x9D - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 081: encode[i] = (byte)( bytesToEncode[i] - 0x1F + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 082: encode[i] = (byte)( bytesToEncode[i] + 0x41 + TryGetByte( i, i - 1, encode ) ); break;
							case 083: encode[i] = (byte)( bytesToEncode[i] - 0x6F + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 084: encode[i] = (byte)( bytesToEncode[i] + 0x3C - TryGetByte( i, i - 4, encode ) ); break;
							case 085: encode[i] = (byte)( bytesToEncode[i] - 0x0A - TryGetByte( i, i - 3, encode ) ); break;
							case 086: encode[i] = (byte)( bytesToEncode[i] - 0x8D + TryGetByte( i, i - 3, encode ) ); break;
							case 087: encode[i] = (byte)( bytesToEncode[i] - 0xB6 + TryGetByte( i, i - 4, encode ) ); break;
							case 088: encode[i] = (byte)( bytesToEncode[i] - 0x89 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 089: encode[i] = (byte)( bytesToEncode[i] + 0x3D + TryGetByte( i, i - 4, encode ) ); break;
							case 090: encode[i] = (byte)( bytesToEncode[i] - 0x97 + TryGetByte( i, i - 1, encode ) ); break;
							case 091: encode[i] = (byte)( bytesToEncode[i] - 0x10 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							// Small constant: a plain 0x50 with encode[i - 1] = 0x50 gives 0x50 +
							// 0x01 - 0x50 = 0x01.
							case 092: encode[i] = (byte)( bytesToEncode[i] + 0x01 - TryGetByte( i, i - 1, encode ) ); break;
							case 093: encode[i] = (byte)( bytesToEncode[i] + 0x7E + TryGetByte( i, i - 1, encode ) ); break;
							case 094: encode[i] = (byte)( bytesToEncode[i] + 0x6C + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 095: encode[i] = (byte)( bytesToEncode[i] + 0xF3 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 096: encode[i] = (byte)( bytesToEncode[i] + 0x51 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 097: encode[i] = (byte)( bytesToEncode[i] + 0x75 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 098: encode[i] = (byte)( bytesToEncode[i] - 0xAB + TryGetByte( i, i - 3, encode ) ); break;
							case 099: encode[i] = (byte)( bytesToEncode[i] + 0xE4 + TryGetByte( i, i - 1, encode ) ); break;
							case 100: encode[i] = (byte)( bytesToEncode[i] - 0x27 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 101: encode[i] = (byte)( bytesToEncode[i] - 0xEF + TryGetByte( i, i - 2, encode ) ); break;
							case 102: encode[i] = (byte)( bytesToEncode[i] - 0xF9 + TryGetByte( i, i - 4, encode ) ); break;
							case 103: encode[i] = (byte)( bytesToEncode[i] - 0xF7 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 104: encode[i] = (byte)( bytesToEncode[i] + 0xA3 + TryGetByte( i, i - 1, encode ) ); break;
							case 105: encode[i] = (byte)( bytesToEncode[i] - 0x8F + TryGetByte( i, i - 3, encode ) ); break;
							case 106: encode[i] = (byte)( bytesToEncode[i] + 0xB6 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 107: encode[i] = (byte)( bytesToEncode[i] - 0x10 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 108: encode[i] = (byte)( bytesToEncode[i] + 0x90 + TryGetByte( i, i - 1, encode ) ); break;
							case 109: encode[i] = (byte)( bytesToEncode[i] + 0x3E - TryGetByte( i, i - 1, encode ) ); break;
							case 110: encode[i] = (byte)( bytesToEncode[i] - 0x66 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 111: encode[i] = (byte)( bytesToEncode[i] - 0x0A + TryGetByte( i, i - 3, encode ) ); break;
							case 112: encode[i] = (byte)( bytesToEncode[i] + 0x9E + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 113: encode[i] = (byte)( bytesToEncode[i] - 0x1A - TryGetByte( i, i - 2, encode ) ); break;
							case 114: encode[i] = (byte)( bytesToEncode[i] - 0xDA - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 115: encode[i] = (byte)( bytesToEncode[i] - 0xAF - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 116: encode[i] = (byte)( bytesToEncode[i] + 0xA0 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 117: encode[i] = (byte)( bytesToEncode[i] + 0x7F + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 118: encode[i] = (byte)( bytesToEncode[i] - 0x2C + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 119: encode[i] = (byte)( bytesToEncode[i] - 0xF7 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 120: encode[i] = (byte)( bytesToEncode[i] + 0xB1 - TryGetByte( i, i - 4, encode ) ); break;
							case 121: encode[i] = (byte)( bytesToEncode[i] - 0xCE + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 122: encode[i] = (byte)( bytesToEncode[i] - 0x7E - TryGetByte( i, i - 1, encode ) ); break;
							case 123: encode[i] = (byte)( bytesToEncode[i] - 0xD4 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 124: encode[i] = (byte)( bytesToEncode[i] - 0xBC - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 125: encode[i] = (byte)( bytesToEncode[i] + 0x08 + TryGetByte( i, i - 4, encode ) ); break;
							case 126: encode[i] = (byte)( bytesToEncode[i] + 0x5C - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 127: encode[i] = (byte)( bytesToEncode[i] + 0x82 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 128: encode[i] = (byte)( bytesToEncode[i] + 0xB7 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 129: encode[i] = (byte)( bytesToEncode[i] + 0x36 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 130: encode[i] = (byte)( bytesToEncode[i] - 0x27 + TryGetByte( i, i - 1, encode ) ); break;
							case 131: encode[i] = (byte)( bytesToEncode[i] - 0xEC - TryGetByte( i, i - 2, encode ) ); break;
							case 132: encode[i] = (byte)( bytesToEncode[i] + 0x5B + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 133: encode[i] = (byte)( bytesToEncode[i] + 0x8B + TryGetByte( i, i - 4, encode ) ); break;
							case 134: encode[i] = (byte)( bytesToEncode[i] - 0xA9 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 135: encode[i] = (byte)( bytesToEncode[i] + 0x3C + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 136: encode[i] = (byte)( bytesToEncode[i] - 0xBC + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 137: encode[i] = (byte)( bytesToEncode[i] - 0x86 + TryGetByte( i, i - 1, encode ) ); break;
							case 138: encode[i] = (byte)( bytesToEncode[i] + 0xA5 + TryGetByte( i, i - 1, encode ) ); break;
							case 139: encode[i] = (byte)( bytesToEncode[i] - 0x63 + TryGetByte( i, i - 4, encode ) ); break;
							case 140: encode[i] = (byte)( bytesToEncode[i] - 0x92 + TryGetByte( i, i - 3, encode ) ); break;
							case 141: encode[i] = (byte)( bytesToEncode[i] - 0x04 + TryGetByte( i, i - 3, encode ) ); break;
							case 142: encode[i] = (byte)( bytesToEncode[i] + 0x9B - TryGetByte( i, i - 4, encode ) ); break;
							case 143: encode[i] = (byte)( bytesToEncode[i] - 0xD4 - TryGetByte( i, i - 1, encode ) ); break;
							case 144: encode[i] = (byte)( bytesToEncode[i] + 0x9A + TryGetByte( i, i - 2, encode ) ); break;
							case 145: encode[i] = (byte)( bytesToEncode[i] + 0xD1 - TryGetByte( i, i - 4, encode ) ); break;
							case 146: encode[i] = (byte)( bytesToEncode[i] + 0xB9 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 147: encode[i] = (byte)( bytesToEncode[i] + 0x12 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 148: encode[i] = (byte)( bytesToEncode[i] - 0x18 + TryGetByte( i, i - 1, encode ) ); break;
							case 149: encode[i] = (byte)( bytesToEncode[i] - 0xBC + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 150: encode[i] = (byte)( bytesToEncode[i] + 0xDD - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 151: encode[i] = (byte)( bytesToEncode[i] + 0xB6 - TryGetByte( i, i - 3, encode ) ); break;
							case 152: encode[i] = (byte)( bytesToEncode[i] - 0xB4 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 153: encode[i] = (byte)( bytesToEncode[i] - 0x24 + TryGetByte( i, i - 1, encode ) ); break;
							case 154: encode[i] = (byte)( bytesToEncode[i] + 0x66 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 155: encode[i] = (byte)( bytesToEncode[i] - 0xDF + TryGetByte( i, i - 1, encode ) ); break;
							case 156: encode[i] = (byte)( bytesToEncode[i] + 0xE4 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 157: encode[i] = (byte)( bytesToEncode[i] - 0xE4 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 158: encode[i] = (byte)( bytesToEncode[i] + 0x83 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 159: encode[i] = (byte)( bytesToEncode[i] - 0x61 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 160: encode[i] = (byte)( bytesToEncode[i] + 0x2A - TryGetByte( i, i - 1, encode ) ); break;
							case 161: encode[i] = (byte)( bytesToEncode[i] + 0x9F - TryGetByte( i, i - 1, encode ) ); break;
							case 162: encode[i] = (byte)( bytesToEncode[i] - 0xAF + TryGetByte( i, i - 4, encode ) ); break;
							case 163: encode[i] = (byte)( bytesToEncode[i] - 0xFC + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 164: encode[i] = (byte)( bytesToEncode[i] - 0x20 - TryGetByte( i, i - 1, encode ) ); break;
							case 165: encode[i] = (byte)( bytesToEncode[i] - 0xED - TryGetByte( i, i - 1, encode ) ); break;
							case 166: encode[i] = (byte)( bytesToEncode[i] - 0x1F - TryGetByte( i, i - 2, encode ) ); break;
							case 167: encode[i] = (byte)( bytesToEncode[i] - 0x82 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 168: encode[i] = (byte)( bytesToEncode[i] + 0xD0 + TryGetByte( i, i - 3, encode ) ); break;
							case 169: encode[i] = (byte)( bytesToEncode[i] + 0x05 - TryGetByte( i, i - 3, encode ) ); break;
							case 170: encode[i] = (byte)( bytesToEncode[i] + 0x76 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 171: encode[i] = (byte)( bytesToEncode[i] - 0xD9 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 172: encode[i] = (byte)( bytesToEncode[i] + 0x1D - TryGetByte( i, i - 2, encode ) ); break;
							case 173: encode[i] = (byte)( bytesToEncode[i] - 0x8C + TryGetByte( i, i - 1, encode ) ); break;
							case 174: encode[i] = (byte)( bytesToEncode[i] + 0xF3 + TryGetByte( i, i - 3, encode ) ); break;
							case 175: encode[i] = (byte)( bytesToEncode[i] + 0xD4 + TryGetByte( i, i - 2, encode ) ); break;
							case 176: encode[i] = (byte)( bytesToEncode[i] + 0xBF + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 177: encode[i] = (byte)( bytesToEncode[i] + 0x14 - TryGetByte( i, i - 2, encode ) ); break;
							case 178: encode[i] = (byte)( bytesToEncode[i] + 0xB5 - TryGetByte( i, i - 4, encode ) ); break;
							case 179: encode[i] = (byte)( bytesToEncode[i] - 0x73 + TryGetByte( i, i - 4, encode ) ); break;
							case 180: encode[i] = (byte)( bytesToEncode[i] - 0x0E + TryGetByte( i, i - 1, encode ) ); break;
							case 181: encode[i] = (byte)( bytesToEncode[i] + 0xC2 - TryGetByte( i, i - 2, encode ) ); break;
							case 182: encode[i] = (byte)( bytesToEncode[i] - 0x84 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 183: encode[i] = (byte)( bytesToEncode[i] - 0x92 - TryGetByte( i, i - 2, encode ) ); break;
							case 184: encode[i] = (byte)( bytesToEncode[i] + 0xA1 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 185: encode[i] = (byte)( bytesToEncode[i] - 0x49 - TryGetByte( i, i - 2, encode ) ); break;
							case 186: encode[i] = (byte)( bytesToEncode[i] - 0x93 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 187: encode[i] = (byte)( bytesToEncode[i] - 0x5C + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 188: encode[i] = (byte)( bytesToEncode[i] + 0x2F - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 189: encode[i] = (byte)( bytesToEncode[i] - 0x34 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 190: encode[i] = (byte)( bytesToEncode[i] - 0xE5 - TryGetByte( i, i - 2, encode ) ); break;
							case 191: encode[i] = (byte)( bytesToEncode[i] - 0xF5 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 192: encode[i] = (byte)( bytesToEncode[i] + 0xC4 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 193: encode[i] = (byte)( bytesToEncode[i] - 0x52 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 194: encode[i] = (byte)( bytesToEncode[i] + 0x84 + TryGetByte( i, i - 1, encode ) ); break;
							case 195: encode[i] = (byte)( bytesToEncode[i] - 0x67 + TryGetByte( i, i - 3, encode ) ); break;
							case 196: encode[i] = (byte)( bytesToEncode[i] - 0x1B - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 197: encode[i] = (byte)( bytesToEncode[i] + 0xAE + TryGetByte( i, i - 4, encode ) ); break;
							case 198: encode[i] = (byte)( bytesToEncode[i] + 0x89 + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 199: encode[i] = (byte)( bytesToEncode[i] - 0x0B - TryGetByte( i, i - 3, encode ) ); break;
							case 200: encode[i] = (byte)( bytesToEncode[i] - 0x16 - TryGetByte( i, i - 2, encode ) ); break;
							case 201: encode[i] = (byte)( bytesToEncode[i] - 0x8F + TryGetByte( i, i - 2, encode ) ); break;
							case 202: encode[i] = (byte)( bytesToEncode[i] + 0x19 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 203: encode[i] = (byte)( bytesToEncode[i] + 0xA8 - TryGetByte( i, i - 3, encode ) ); break;
							case 204: encode[i] = (byte)( bytesToEncode[i] - 0x83 - TryGetByte( i, i - 1, encode ) ); break;
							case 205: encode[i] = (byte)( bytesToEncode[i] - 0xC6 - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 206: encode[i] = (byte)( bytesToEncode[i] + 0x58 + TryGetByte( i, i - 4, encode ) ); break;
							case 207: encode[i] = (byte)( bytesToEncode[i] + 0x26 + TryGetByte( i, i - 2, encode ) ); break;
							case 208: encode[i] = (byte)( bytesToEncode[i] - 0x82 - TryGetByte( i, i - 3, encode ) ); break;
							case 209: encode[i] = (byte)( bytesToEncode[i] + 0xE2 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 210: encode[i] = (byte)( bytesToEncode[i] - 0x08 - TryGetByte( i, i - 1, encode ) ); break;
							case 211: encode[i] = (byte)( bytesToEncode[i] + 0x0D + TryGetByte( i, i - 1, encode ) ); break;
							case 212: encode[i] = (byte)( bytesToEncode[i] + 0x78 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 213: encode[i] = (byte)( bytesToEncode[i] - 0x2B + TryGetByte( i, i - 4, encode ) ); break;
							case 214: encode[i] = (byte)( bytesToEncode[i] - 0xD9 + TryGetByte( i, i - 4, encode ) ); break;
							case 215: encode[i] = (byte)( bytesToEncode[i] - 0xE3 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 216: encode[i] = (byte)( bytesToEncode[i] - 0x71 + TryGetByte( i, i - 2, encode ) ); break;
							case 217: encode[i] = (byte)( bytesToEncode[i] + 0x37 + TryGetByte( i, i - 3, encode ) ); break;
							case 218: encode[i] = (byte)( bytesToEncode[i] + 0xF8 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 219: encode[i] = (byte)( bytesToEncode[i] - 0xCF + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 220: encode[i] = (byte)( bytesToEncode[i] + 0x6D + TryGetByte( i, i - 4, encode ) ); break;
							case 221: encode[i] = (byte)( bytesToEncode[i] - 0x26 + TryGetByte( i, i - 2, encode ) ); break;
							case 222: encode[i] = (byte)( bytesToEncode[i] + 0xF6 - TryGetByte( i, i - 4, encode ) ); break;
							case 223: encode[i] = (byte)( bytesToEncode[i] + 0xBC + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 224: encode[i] = (byte)( bytesToEncode[i] - 0xC7 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 225: encode[i] = (byte)( bytesToEncode[i] - 0xC5 + TryGetByte( i, i - 1, encode ) ); break;
							case 226: encode[i] = (byte)( bytesToEncode[i] + 0x76 + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 227: encode[i] = (byte)( bytesToEncode[i] - 0x25 + TryGetByte( i, i - 3, encode ) ); break;
							case 228: encode[i] = (byte)( bytesToEncode[i] + 0xC2 + TryGetByte( i, i - 4, encode ) ); break;
							case 229: encode[i] = (byte)( bytesToEncode[i] - 0x34 - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 230: encode[i] = (byte)( bytesToEncode[i] - 0x64 - TryGetByte( i, i - 2, encode ) ); break;
							case 231: encode[i] = (byte)( bytesToEncode[i] - 0x72 - TryGetByte( i, i - 4, encode ) ); break;
							case 232: encode[i] = (byte)( bytesToEncode[i] + 0xAF + TryGetByte( i, i - 2, encode ) ); break;
							case 233: encode[i] = (byte)( bytesToEncode[i] + 0xE5 + TryGetByte( i, i - 4, encode ) ); break;
							case 234: encode[i] = (byte)( bytesToEncode[i] + 0xFE - Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 235: encode[i] = (byte)( bytesToEncode[i] + 0xBB + Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 236: encode[i] = (byte)( bytesToEncode[i] - 0xDE - TryGetByte( i, i - 4, encode ) ); break;
							case 237: encode[i] = (byte)( bytesToEncode[i] - 0xAF - TryGetByte( i, i - 2, encode ) ); break;
							case 238: encode[i] = (byte)( bytesToEncode[i] - 0xFC - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 239: encode[i] = (byte)( bytesToEncode[i] - 0x48 + TryGetByte( i, i - 3, encode ) ); break;
							case 240: encode[i] = (byte)( bytesToEncode[i] - 0xA0 + TryGetByte( i, i - 2, encode ) ); break;
							case 241: encode[i] = (byte)( bytesToEncode[i] - 0xE0 + TryGetByte( i, i - 1, encode ) ); break;
							case 242: encode[i] = (byte)( bytesToEncode[i] - 0x95 + TryGetByte( i, i - 3, encode ) ); break;
							case 243: encode[i] = (byte)( bytesToEncode[i] - 0x92 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 244: encode[i] = (byte)( bytesToEncode[i] + 0x03 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 245: encode[i] = (byte)( bytesToEncode[i] + 0xEB + TryGetByte( i, i - 4, encode ) ); break;
							case 246: encode[i] = (byte)( bytesToEncode[i] - 0x03 + TryGetByte( i, i - 4, encode ) ); break;
							case 247: encode[i] = (byte)( bytesToEncode[i] + 0x4C - Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 248: encode[i] = (byte)( bytesToEncode[i] + 0x12 - Substitute( TryGetByte( i, i - 4, encode )) ); break;
							case 249: encode[i] = (byte)( bytesToEncode[i] - 0x72 + Substitute( TryGetByte( i, i - 3, encode )) ); break;
							case 250: encode[i] = (byte)( bytesToEncode[i] + 0xC5 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 251: encode[i] = (byte)( bytesToEncode[i] + 0x21 - TryGetByte( i, i - 1, encode ) ); break;
							case 252: encode[i] = (byte)( bytesToEncode[i] - 0x49 - Substitute( TryGetByte( i, i - 2, encode )) ); break;
							case 253: encode[i] = (byte)( bytesToEncode[i] + 0xD6 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
							case 254: encode[i] = (byte)( bytesToEncode[i] - 0x5C + Substitute( TryGetByte( i, i - 4, encode )) ); break;
							// Last label. With every byte value covered, the switch needs no
							// default branch for its byte-typed selector.
							case 255: encode[i] = (byte)( bytesToEncode[i] + 0x63 + Substitute( TryGetByte( i, i - 1, encode )) ); break;
						}
						// Leaves the level switch for both High and Medium once encode[i] has been
						// set.
						break;
					// Low reads no earlier output bytes and does no per-byte table lookup. Each
					// case adds a constant to the plain byte, so an output byte depends only on
					// its plain byte, the key byte and the previous plain byte.
					case SecurityLevel.Low :
						// The selector is the key byte plus the previous plain byte, wrapped to a
						// byte. With a key byte of 0x10 and a previous plain byte of 0xF5, the sum
						// 0x105 becomes 0x05, which chooses case 005.
						switch ( (byte)(key[keyIndex] + lastbyteToEncode) )
						{
							// Worked case: a plain 0x41 minus 0xC3 is -130, stored as 0x7E after
							// the cast.
							case 000: encode[i] = (byte)( bytesToEncode[i] - 0xC3 ); break;
							case 001: encode[i] = (byte)( bytesToEncode[i] - 0xC1 ); break;
							// Adding wraps the other way: a plain 0x80 plus 0x93 is 0x113, stored
							// as 0x13.
							case 002: encode[i] = (byte)( bytesToEncode[i] + 0x93 ); break;
							case 003: encode[i] = (byte)( bytesToEncode[i] - 0x98 ); break;
							case 004: encode[i] = (byte)( bytesToEncode[i] + 0xB1 ); break;
							case 005: encode[i] = (byte)( bytesToEncode[i] - 0x59 ); break;
							case 006: encode[i] = (byte)( bytesToEncode[i] - 0x6C ); break;
							case 007: encode[i] = (byte)( bytesToEncode[i] + 0x9B ); break;
							case 008: encode[i] = (byte)( bytesToEncode[i] + 0xE5 ); break;
							case 009: encode[i] = (byte)( bytesToEncode[i] + 0xA2 ); break;
							case 010: encode[i] = (byte)( bytesToEncode[i] - 0x1F ); break;
							case 011: encode[i] = (byte)( bytesToEncode[i] + 0x60 ); break;
							case 012: encode[i] = (byte)( bytesToEncode[i] + 0xBF ); break;
							case 013: encode[i] = (byte)( bytesToEncode[i] + 0x91 ); break;
							case 014: encode[i] = (byte)( bytesToEncode[i] + 0xDF ); break;
							case 015: encode[i] = (byte)( bytesToEncode[i] - 0x1C ); break;
							case 016: encode[i] = (byte)( bytesToEncode[i] - 0x3E ); break;
							case 017: encode[i] = (byte)( bytesToEncode[i] + 0x2B ); break;
							case 018: encode[i] = (byte)( bytesToEncode[i] - 0x50 ); break;
							case 019: encode[i] = (byte)( bytesToEncode[i] + 0x45 ); break;
							case 020: encode[i] = (byte)( bytesToEncode[i] + 0x9D ); break;
							case 021: encode[i] = (byte)( bytesToEncode[i] - 0xC1 ); break;
							case 022: encode[i] = (byte)( bytesToEncode[i] - 0x48 ); break;
							case 023: encode[i] = (byte)( bytesToEncode[i] + 0xC5 ); break;
							case 024: encode[i] = (byte)( bytesToEncode[i] + 0x68 ); break;
							case 025: encode[i] = (byte)( bytesToEncode[i] + 0x11 ); break;
							case 026: encode[i] = (byte)( bytesToEncode[i] + 0x1F ); break;
							case 027: encode[i] = (byte)( bytesToEncode[i] + 0x95 ); break;
							case 028: encode[i] = (byte)( bytesToEncode[i] + 0xC0 ); break;
							case 029: encode[i] = (byte)( bytesToEncode[i] - 0x87 ); break;
							case 030: encode[i] = (byte)( bytesToEncode[i] + 0x4A ); break;
							case 031: encode[i] = (byte)( bytesToEncode[i] - 0x7F ); break;
							case 032: encode[i] = (byte)( bytesToEncode[i] - 0xAC ); break;
							case 033: encode[i] = (byte)( bytesToEncode[i] - 0xD2 ); break;
							case 034: encode[i] = (byte)( bytesToEncode[i] - 0x81 ); break;
							case 035: encode[i] = (byte)( bytesToEncode[i] + 0x33 ); break;
							case 036: encode[i] = (byte)( bytesToEncode[i] - 0x5F ); break;
							case 037: encode[i] = (byte)( bytesToEncode[i] - 0x4C ); break;
							case 038: encode[i] = (byte)( bytesToEncode[i] - 0x7B ); break;
							case 039: encode[i] = (byte)( bytesToEncode[i] - 0x7E ); break;
							case 040: encode[i] = (byte)( bytesToEncode[i] + 0xC1 ); break;
							case 041: encode[i] = (byte)( bytesToEncode[i] + 0x54 ); break;
							case 042: encode[i] = (byte)( bytesToEncode[i] - 0x9F ); break;
							case 043: encode[i] = (byte)( bytesToEncode[i] - 0xEC ); break;
							case 044: encode[i] = (byte)( bytesToEncode[i] - 0xB7 ); break;
							case 045: encode[i] = (byte)( bytesToEncode[i] - 0x98 ); break;
							case 046: encode[i] = (byte)( bytesToEncode[i] - 0xC6 ); break;
							case 047: encode[i] = (byte)( bytesToEncode[i] + 0x3D ); break;
							case 048: encode[i] = (byte)( bytesToEncode[i] + 0x62 ); break;
							case 049: encode[i] = (byte)( bytesToEncode[i] + 0x6E ); break;
							case 050: encode[i] = (byte)( bytesToEncode[i] + 0x8E ); break;
							case 051: encode[i] = (byte)( bytesToEncode[i] - 0x5C ); break;
							case 052: encode[i] = (byte)( bytesToEncode[i] - 0xC1 ); break;
							case 053: encode[i] = (byte)( bytesToEncode[i] - 0x6C ); break;
							case 054: encode[i] = (byte)( bytesToEncode[i] - 0xB1 ); break;
							case 055: encode[i] = (byte)( bytesToEncode[i] - 0x0A ); break;
							case 056: encode[i] = (byte)( bytesToEncode[i] - 0x7C ); break;
							case 057: encode[i] = (byte)( bytesToEncode[i] + 0x4B ); break;
							case 058: encode[i] = (byte)( bytesToEncode[i] + 0x86 ); break;
							case 059: encode[i] = (byte)( bytesToEncode[i] - 0x61 ); break;
							case 060: encode[i] = (byte)( bytesToEncode[i] + 0x61 ); break;
							case 061: encode[i] = (byte)( bytesToEncode[i] - 0x66 ); break;
							case 062: encode[i] = (byte)( bytesToEncode[i] + 0xAA ); break;
							case 063: encode[i] = (byte)( bytesToEncode[i] - 0xD0 ); break;
							case 064: encode[i] = (byte)( bytesToEncode[i] + 0xDD ); break;
							case 065: encode[i] = (byte)( bytesToEncode[i] + 0xDB ); break;
							case 066: encode[i] = (byte)( bytesToEncode[i] + 0xD8 ); break;
							case 067: encode[i] = (byte)( bytesToEncode[i] - 0xD0 ); break;
							case 068: encode[i] = (byte)( bytesToEncode[i] - 0x57 ); break;
							case 069: encode[i] = (byte)( bytesToEncode[i] - 0x29 ); break;
							case 070: encode[i] = (byte)( bytesToEncode[i] + 0xE4 ); break;
							case 071: encode[i] = (byte)( bytesToEncode[i] - 0x8F ); break;
							case 072: encode[i] = (byte)( bytesToEncode[i] - 0x44 ); break;
							case 073: encode[i] = (byte)( bytesToEncode[i] + 0xD9 ); break;
							case 074: encode[i] = (byte)( bytesToEncode[i] + 0xEC ); break;
							case 075: encode[i] = (byte)( bytesToEncode[i] + 0x3B ); break;
							case 076: encode[i] = (byte)( bytesToEncode[i] - 0x5F ); break;
							case 077: encode[i] = (byte)( bytesToEncode[i] + 0x98 ); break;
							case 078: encode[i] = (byte)( bytesToEncode[i] - 0x3F ); break;
							case 079: encode[i] = (byte)( bytesToEncode[i] + 0x7B ); break;
							case 080: encode[i] = (byte)( bytesToEncode[i] - 0xA9 ); break;
							case 081: encode[i] = (byte)( bytesToEncode[i] - 0x26 ); break;
							case 082: encode[i] = (byte)( bytesToEncode[i] - 0x7C ); break;
							case 083: encode[i] = (byte)( bytesToEncode[i] + 0xA2 ); break;
							case 084: encode[i] = (byte)( bytesToEncode[i] - 0x59 ); break;
							case 085: encode[i] = (byte)( bytesToEncode[i] - 0x3E ); break;
							case 086: encode[i] = (byte)( bytesToEncode[i] - 0x6B ); break;
							case 087: encode[i] = (byte)( bytesToEncode[i] - 0x77 ); break;
							// A small subtraction still wraps below zero: a plain 0x01 minus 0x02
							// is -1, stored as 0xFF.
							case 088: encode[i] = (byte)( bytesToEncode[i] - 0x02 ); break;
							case 089: encode[i] = (byte)( bytesToEncode[i] + 0xED ); break;
							case 090: encode[i] = (byte)( bytesToEncode[i] - 0x04 ); break;
							case 091: encode[i] = (byte)( bytesToEncode[i] - 0x3A ); break;
							case 092: encode[i] = (byte)( bytesToEncode[i] - 0x4E ); break;
							case 093: encode[i] = (byte)( bytesToEncode[i] + 0x5B ); break;
							case 094: encode[i] = (byte)( bytesToEncode[i] + 0xEB ); break;
							case 095: encode[i] = (byte)( bytesToEncode[i] - 0xDB ); break;
							case 096: encode[i] = (byte)( bytesToEncode[i] - 0xB4 ); break;
							case 097: encode[i] = (byte)( bytesToEncode[i] + 0x7B ); break;
							case 098: encode[i] = (byte)( bytesToEncode[i] - 0xC1 ); break;
							case 099: encode[i] = (byte)( bytesToEncode[i] + 0xE4 ); break;
							case 100: encode[i] = (byte)( bytesToEncode[i] + 0x7B ); break;
							case 101: encode[i] = (byte)( bytesToEncode[i] + 0x44 ); break;
							case 102: encode[i] = (byte)( bytesToEncode[i] + 0x68 ); break;
							case 103: encode[i] = (byte)( bytesToEncode[i] - 0x60 ); break;
							case 104: encode[i] = (byte)( bytesToEncode[i] - 0x9B ); break;
							case 105: encode[i] = (byte)( bytesToEncode[i] - 0xFA ); break;
							case 106: encode[i] = (byte)( bytesToEncode[i] + 0x3C ); break;
							case 107: encode[i] = (byte)( bytesToEncode[i] - 0xDE ); break;
							case 108: encode[i] = (byte)( bytesToEncode[i] + 0x0B ); break;
							case 109: encode[i] = (byte)( bytesToEncode[i] - 0xD8 ); break;
							case 110: encode[i] = (byte)( bytesToEncode[i] + 0xF3 ); break;
							case 111: encode[i] = (byte)( bytesToEncode[i] + 0x0C ); break;
							case 112: encode[i] = (byte)( bytesToEncode[i] - 0x55 ); break;
							case 113: encode[i] = (byte)( bytesToEncode[i] - 0xA2 ); break;
							case 114: encode[i] = (byte)( bytesToEncode[i] + 0xC1 ); break;
							case 115: encode[i] = (byte)( bytesToEncode[i] + 0xB7 ); break;
							case 116: encode[i] = (byte)( bytesToEncode[i] + 0x22 ); break;
							case 117: encode[i] = (byte)( bytesToEncode[i] - 0x11 ); break;
							case 118: encode[i] = (byte)( bytesToEncode[i] - 0xEE ); break;
							case 119: encode[i] = (byte)( bytesToEncode[i] - 0xCD ); break;
							case 120: encode[i] = (byte)( bytesToEncode[i] - 0xAD ); break;
							case 121: encode[i] = (byte)( bytesToEncode[i] + 0x2A ); break;
							case 122: encode[i] = (byte)( bytesToEncode[i] + 0xD8 ); break;
							case 123: encode[i] = (byte)( bytesToEncode[i] + 0xF1 ); break;
							case 124: encode[i] = (byte)( bytesToEncode[i] - 0x67 ); break;
							case 125: encode[i] = (byte)( bytesToEncode[i] + 0x94 ); break;
							case 126: encode[i] = (byte)( bytesToEncode[i] - 0x90 ); break;
							case 127: encode[i] = (byte)( bytesToEncode[i] + 0x02 ); break;
							case 128: encode[i] = (byte)( bytesToEncode[i] + 0xD4 ); break;
							case 129: encode[i] = (byte)( bytesToEncode[i] - 0x66 ); break;
							case 130: encode[i] = (byte)( bytesToEncode[i] - 0x42 ); break;
							case 131: encode[i] = (byte)( bytesToEncode[i] + 0x61 ); break;
							case 132: encode[i] = (byte)( bytesToEncode[i] - 0x67 ); break;
							case 133: encode[i] = (byte)( bytesToEncode[i] - 0x16 ); break;
							case 134: encode[i] = (byte)( bytesToEncode[i] + 0xDD ); break;
							case 135: encode[i] = (byte)( bytesToEncode[i] + 0x87 ); break;
							case 136: encode[i] = (byte)( bytesToEncode[i] - 0x22 ); break;
							case 137: encode[i] = (byte)( bytesToEncode[i] + 0xBF ); break;
							case 138: encode[i] = (byte)( bytesToEncode[i] - 0xB2 ); break;
							case 139: encode[i] = (byte)( bytesToEncode[i] + 0xAC ); break;
							case 140: encode[i] = (byte)( bytesToEncode[i] + 0x1F ); break;
							case 141: encode[i] = (byte)( bytesToEncode[i] + 0xBE ); break;
							case 142: encode[i] = (byte)( bytesToEncode[i] + 0x43 ); break;
							case 143: encode[i] = (byte)( bytesToEncode[i] + 0x08 ); break;
							case 144: encode[i] = (byte)( bytesToEncode[i] - 0xF5 ); break;
							case 145: encode[i] = (byte)( bytesToEncode[i] - 0x4E ); break;
							case 146: encode[i] = (byte)( bytesToEncode[i] - 0x18 ); break;
							case 147: encode[i] = (byte)( bytesToEncode[i] - 0x27 ); break;
							case 148: encode[i] = (byte)( bytesToEncode[i] - 0xD7 ); break;
							case 149: encode[i] = (byte)( bytesToEncode[i] - 0x64 ); break;
							case 150: encode[i] = (byte)( bytesToEncode[i] + 0x8C ); break;
							case 151: encode[i] = (byte)( bytesToEncode[i] + 0xE7 ); break;
							case 152: encode[i] = (byte)( bytesToEncode[i] - 0x7C ); break;
							case 153: encode[i] = (byte)( bytesToEncode[i] - 0xAD ); break;
							case 154: encode[i] = (byte)( bytesToEncode[i] - 0xB7 ); break;
							case 155: encode[i] = (byte)( bytesToEncode[i] + 0xEC ); break;
							case 156: encode[i] = (byte)( bytesToEncode[i] + 0x11 ); break;
							case 157: encode[i] = (byte)( bytesToEncode[i] - 0x37 ); break;
							case 158: encode[i] = (byte)( bytesToEncode[i] + 0x7C ); break;
							case 159: encode[i] = (byte)( bytesToEncode[i] + 0x7F ); break;
							case 160: encode[i] = (byte)( bytesToEncode[i] - 0x59 ); break;
							case 161: encode[i] = (byte)( bytesToEncode[i] - 0x4F ); break;
							case 162: encode[i] = (byte)( bytesToEncode[i] - 0x6C ); break;
							case 163: encode[i] = (byte)( bytesToEncode[i] + 0x74 ); break;
							case 164: encode[i] = (byte)( bytesToEncode[i] - 0x47 ); break;
							case 165: encode[i] = (byte)( bytesToEncode[i] - 0xE2 ); break;
							case 166: encode[i] = (byte)( bytesToEncode[i] - 0xDC ); break;
							case 167: encode[i] = (byte)( bytesToEncode[i] - 0x26 ); break;
							case 168: encode[i] = (byte)( bytesToEncode[i] - 0xF5 ); break;
							case 169: encode[i] = (byte)( bytesToEncode[i] - 0x40 ); break;
							case 170: encode[i] = (byte)( bytesToEncode[i] + 0x39 ); break;
							case 171: encode[i] = (byte)( bytesToEncode[i] + 0xF3 ); break;
							case 172: encode[i] = (byte)( bytesToEncode[i] + 0x85 ); break;
							case 173: encode[i] = (byte)( bytesToEncode[i] - 0x1E ); break;
							case 174: encode[i] = (byte)( bytesToEncode[i] + 0x3F ); break;
							case 175: encode[i] = (byte)( bytesToEncode[i] - 0xF6 ); break;
							case 176: encode[i] = (byte)( bytesToEncode[i] + 0xE7 ); break;
							case 177: encode[i] = (byte)( bytesToEncode[i] - 0x1E ); break;
							case 178: encode[i] = (byte)( bytesToEncode[i] - 0x5D ); break;
							case 179: encode[i] = (byte)( bytesToEncode[i] - 0x3F ); break;
							case 180: encode[i] = (byte)( bytesToEncode[i] - 0x93 ); break;
							case 181: encode[i] = (byte)( bytesToEncode[i] - 0xDA ); break;
							case 182: encode[i] = (byte)( bytesToEncode[i] + 0x65 ); break;
							case 183: encode[i] = (byte)( bytesToEncode[i] + 0xB8 ); break;
							case 184: encode[i] = (byte)( bytesToEncode[i] + 0x8C ); break;
							case 185: encode[i] = (byte)( bytesToEncode[i] - 0x6E ); break;
							case 186: encode[i] = (byte)( bytesToEncode[i] - 0x64 ); break;
							case 187: encode[i] = (byte)( bytesToEncode[i] - 0x46 ); break;
							case 188: encode[i] = (byte)( bytesToEncode[i] + 0x78 ); break;
							case 189: encode[i] = (byte)( bytesToEncode[i] + 0xE5 ); break;
							case 190: encode[i] = (byte)( bytesToEncode[i] - 0x38 ); break;
							case 191: encode[i] = (byte)( bytesToEncode[i] + 0x6C ); break;
							case 192: encode[i] = (byte)( bytesToEncode[i] + 0x55 ); break;
							case 193: encode[i] = (byte)( bytesToEncode[i] + 0x63 ); break;
							case 194: encode[i] = (byte)( bytesToEncode[i] - 0x16 ); break;
							case 195: encode[i] = (byte)( bytesToEncode[i] - 0x15 ); break;
							case 196: encode[i] = (byte)( bytesToEncode[i] - 0xD3 ); break;
							case 197: encode[i] = (byte)( bytesToEncode[i] - 0xA9 ); break;
							case 198: encode[i] = (byte)( bytesToEncode[i] + 0x0C ); break;
							case 199: encode[i] = (byte)( bytesToEncode[i] + 0x48 ); break;
							case 200: encode[i] = (byte)( bytesToEncode[i] - 0x02 ); break;
							case 201: encode[i] = (byte)( bytesToEncode[i] - 0xD9 ); break;
							case 202: encode[i] = (byte)( bytesToEncode[i] + 0x53 ); break;
							case 203: encode[i] = (byte)( bytesToEncode[i] + 0xCE ); break;
							case 204: encode[i] = (byte)( bytesToEncode[i] + 0x9D ); break;
							case 205: encode[i] = (byte)( bytesToEncode[i] + 0xA8 ); break;
							case 206: encode[i] = (byte)( bytesToEncode[i] + 0x97 ); break;
							case 207: encode[i] = (byte)( bytesToEncode[i] + 0xEC ); break;
							case 208: encode[i] = (byte)( bytesToEncode[i] - 0x94 ); break;
							case 209: encode[i] = (byte)( bytesToEncode[i] + 0x15 ); break;
							case 210: encode[i] = (byte)( bytesToEncode[i] + 0x3D ); break;
							case 211: encode[i] = (byte)( bytesToEncode[i] + 0xC5 ); break;
							case 212: encode[i] = (byte)( bytesToEncode[i] + 0xAF ); break;
							case 213: encode[i] = (byte)( bytesToEncode[i] - 0x96 ); break;
							case 214: encode[i] = (byte)( bytesToEncode[i] - 0x9A ); break;
							case 215: encode[i] = (byte)( bytesToEncode[i] + 0x65 ); break;
							case 216: encode[i] = (byte)( bytesToEncode[i] - 0x59 ); break;
							case 217: encode[i] = (byte)( bytesToEncode[i] + 0xAF ); break;
							case 218: encode[i] = (byte)( bytesToEncode[i] + 0x35 ); break;
							case 219: encode[i] = (byte)( bytesToEncode[i] + 0x32 ); break;
							case 220: encode[i] = (byte)( bytesToEncode[i] + 0xE1 ); break;
							case 221: encode[i] = (byte)( bytesToEncode[i] - 0x5A ); break;
							case 222: encode[i] = (byte)( bytesToEncode[i] - 0x5E ); break;
							case 223: encode[i] = (byte)( bytesToEncode[i] - 0xE2 ); break;
							case 224: encode[i] = (byte)( bytesToEncode[i] - 0x2E ); break;
							case 225: encode[i] = (byte)( bytesToEncode[i] + 0xA2 ); break;
							case 226: encode[i] = (byte)( bytesToEncode[i] + 0x71 ); break;
							case 227: encode[i] = (byte)( bytesToEncode[i] - 0xA6 ); break;
							case 228: encode[i] = (byte)( bytesToEncode[i] - 0x7D ); break;
							case 229: encode[i] = (byte)( bytesToEncode[i] - 0xCB ); break;
							case 230: encode[i] = (byte)( bytesToEncode[i] + 0xF5 ); break;
							case 231: encode[i] = (byte)( bytesToEncode[i] + 0x09 ); break;
							case 232: encode[i] = (byte)( bytesToEncode[i] + 0x46 ); break;
							case 233: encode[i] = (byte)( bytesToEncode[i] + 0x61 ); break;
							case 234: encode[i] = (byte)( bytesToEncode[i] + 0xDE ); break;
							case 235: encode[i] = (byte)( bytesToEncode[i] + 0x4E ); break;
							case 236: encode[i] = (byte)( bytesToEncode[i] - 0x22 ); break;
							case 237: encode[i] = (byte)( bytesToEncode[i] - 0xD3 ); break;
							case 238: encode[i] = (byte)( bytesToEncode[i] - 0x66 ); break;
							case 239: encode[i] = (byte)( bytesToEncode[i] - 0x27 ); break;
							case 240: encode[i] = (byte)( bytesToEncode[i] - 0x13 ); break;
							case 241: encode[i] = (byte)( bytesToEncode[i] - 0x1B ); break;
							case 242: encode[i] = (byte)( bytesToEncode[i] + 0x6B ); break;
							case 243: encode[i] = (byte)( bytesToEncode[i] + 0x7F ); break;
							case 244: encode[i] = (byte)( bytesToEncode[i] - 0x5A ); break;
							case 245: encode[i] = (byte)( bytesToEncode[i] + 0x77 ); break;
							case 246: encode[i] = (byte)( bytesToEncode[i] + 0x25 ); break;
							case 247: encode[i] = (byte)( bytesToEncode[i] - 0xD4 ); break;
							case 248: encode[i] = (byte)( bytesToEncode[i] + 0xB5 ); break;
							case 249: encode[i] = (byte)( bytesToEncode[i] + 0x24 ); break;
							case 250: encode[i] = (byte)( bytesToEncode[i] - 0xF8 ); break;
							case 251: encode[i] = (byte)( bytesToEncode[i] - 0x67 ); break;
							case 252: encode[i] = (byte)( bytesToEncode[i] + 0xD6 ); break;
							case 253: encode[i] = (byte)( bytesToEncode[i] - 0x95 ); break;
							case 254: encode[i] = (byte)( bytesToEncode[i] - 0xBF ); break;
							// The labels run from 000 to 255, as in the High and Medium table, so
							// every selector is matched and encode[i] is always set.
							case 255: encode[i] = (byte)( bytesToEncode[i] - 0xDC ); break;
						}
						break;
				}
				// Chaining uses the plain byte. Once byte i has been recovered, the selector for
				// byte i + 1 can be rebuilt from it. Putting encode[i] here instead would change
				// every later selector.
				lastbyteToEncode = bytesToEncode[i];
				// Advancing after each byte makes the key repeat. With an 8-byte Medium key, input
				// byte 8 uses key[0] again.
				if( ++keyIndex >= key.Length ) keyIndex = 0;
			}

			#region S-BOX substitution by security level
			// This runs only after the chaining loop, so TryGetByte above reads values from before
			// substitution. Moving it into the loop would change every later byte that looks back
			// at an earlier one.
			for ( int i = 0; i < encode.Length; i++ )
			{
				// High passes each byte through the table twice, Medium and Low once. Undoing it
				// needs the reverse lookup applied the same number of times, last pass first.
				if ( SecurityLevel == SecurityLevel.High ) encode[i] = Substitute( Substitute( encode[i] ) );
				else encode[i] = Substitute( encode[i] );
			}
			#endregion

			#region swaps in the reverse order of DirectDecoder
			// Swap15 and Swap40 each swap disjoint pairs within a block, so each call undoes
			// itself. Their combination need not, so this whole sequence has to be undone in exact
			// reverse order.
			if( SecurityLevel == SecurityLevel.High )
			{
				// High runs the longest chain. With the two steps below, it totals Swap40, Swap15,
				// Swap40, Swap15, Swap40, Swap15.
				Swap40( encode );
				Swap15( encode );
				Swap40( encode );
			}
			// Medium joins here, for a total of Swap15, Swap40, Swap15. High continues its chain.
			if ( SecurityLevel == SecurityLevel.Medium || SecurityLevel == SecurityLevel.High  )
			{
				Swap15( encode );
				Swap40( encode );
			}
			// Every level, Low included, ends with this single Swap15. For Low it is the only
			// position change.
			Swap15( encode );
			#endregion

			// The returned array is newly allocated. bytesToEncode is only read, never modified.
			return encode;
		}

		/// <summary>
		/// Swaps bytes in 15 byte steps (the same swap undoes itself)
		/// </summary>
		private void Swap15( byte[] bytes )
		{
			// Here weight is only the temporary for each swap. It has nothing to do with the S-box
			// weight in Encode.
			byte weight;
			// Blocks start at 0, 15, 30 and so on. A trailing block too short for a swap is left
			// as it is.
			for ( int i = 0; i < bytes.Length; i+=15 )
			{
				// Index i + 5 must exist. A 20-byte array swaps 3 and 5 in the block at 0 but not
				// in the block at 15, which would need 21 bytes.
				if( bytes.Length >= i + 6 )
				{
					weight = bytes[i + 3];
					bytes[i + 3] = bytes[i + 5];
					bytes[i + 5] = weight;
					// Requires at least i + 14 bytes, one more than index i + 12 needs. A 13-byte
					// array swaps only 3 and 5, while a 14-byte array also swaps 4 and 12. With 30
					// bytes, the block at 15 swaps 18 with 20 and 19 with 27.
					if( bytes.Length > i + 13 )
					{
						weight = bytes[i + 4];
						bytes[i + 4] = bytes[i + 12];
						bytes[i + 12] = weight;
					}
				}
			}
		}

		/// <summary>
		/// Swaps bytes in 40 byte steps (the same swap undoes itself)
		/// </summary>
		private void Swap40( byte[] bytes )
		{
			byte weight;
			// Blocks start at 0, 40, 80 and so on. Inputs shorter than 18 bytes come back
			// unchanged.
			for ( int i = 0; i < bytes.Length; i+=40 )
			{
				// Index i + 17 must exist. A 17-byte array is untouched, and an 18-byte array
				// swaps 14 and 17.
				if( bytes.Length >= i + 18 )
				{
					weight = bytes[i + 14];
					bytes[i + 14] = bytes[i + 17];
					bytes[i + 17] = weight;
					// Requires at least i + 33 bytes, one more than index i + 31 needs. A 32-byte
					// array swaps only 14 and 17, and a 40-byte array swaps both pairs. At 58
					// bytes, the block at 40 also swaps 54 with 57 but not 47 with 71.
					if( bytes.Length > i + 32 )
					{
						weight = bytes[i + 7];
						bytes[i + 7] = bytes[i + 31];
						bytes[i + 31] = weight;
					}
				}
			}
		}

		/// <summary>
		/// Byte at index, as DirectDecoder reads it
		/// </summary>
		private byte TryGetByte( int currentIndex, int index, byte[] array )
		{
			// Encode passes currentIndex minus 1 to 4, so index can go as low as -4. A positive
			// index reads that earlier output byte directly; for example, TryGetByte(6, 2) returns
			// array[2].
			if ( index > 0 )
			{
				if ( index < array.Length ) return array[index];
				else return array[array.Length - 1];
			}
			else
			{
				// An index of 0 or below lands here. Once at least one byte has been written, it
				// reads array[0]; for example, TryGetByte(2, -2) returns array[0]. At currentIndex
				// 0 nothing has been written yet, so a fixed 0 is used.
				if ( currentIndex != 0 ) return array[0];
				else return 0;
			}
		}

		/// <summary>
		/// Looks a byte up in the table prepared at the start of Encode. Any byte value is a valid
		/// index into its 256 entries.
		/// </summary>
		private byte Substitute( byte byteToSubstitute )
		{
			return sBox[byteToSubstitute];
		}
	}
}
