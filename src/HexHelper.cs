/*
 * Converts between hex strings and byte arrays at two characters per byte; output digits are
 * uppercase.
 */
using System;

 public class HexHelper {
     public static byte[] HexStringToByteArray(string hex) {
         if (hex.Length % 2 != 0) {
             throw new ArgumentException("hex string must contain an even number of digits");
         }
         
         byte[] bytes = new byte[hex.Length >> 1];
         for (int i = 0; i < (hex.Length >> 1); i++) {
             bytes[i] = (byte)((GetHexValue(hex[i << 1]) << 4) + (GetHexValue(hex[(i << 1) + 1])));
         }
         return bytes;
     }
 
     /// <summary>
     /// Maps a character to its digit value by character code: below 58 subtract 48, below 97
     /// subtract 55, otherwise 87. So 'A' (65) gives 10 and 'f' (102) gives 15.
     /// </summary>
     private static int GetHexValue(char hex) {
         int val = (int)hex;
         return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
     }

	public static string ToHexString(byte[] bytes) {
		var c = new char[bytes.Length * 2];
		byte b;
		for (int bx = 0; bx < bytes.Length; ++bx)
		{
			b = ((byte)(bytes[bx] >> 4));
			// Nibbles above 9 get 0x37 added, so 10 becomes 'A'; the rest get 0x30, so 0 becomes
			// '0'.
			c[bx * 2] = (char)(b > 9 ? b + 0x37 : b + 0x30);
			b = ((byte)(bytes[bx] & 0x0F));
			c[bx * 2 + 1] = (char)(b > 9 ? b + 0x37 : b + 0x30);
		}
		return new string(c);
	}
 }
