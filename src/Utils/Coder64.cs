/*
 * Encodes bytes to a Base64-style text and back, using a 64-symbol table and a padding symbol that
 * callers may replace. Encoding maps every 3 input bytes to 4 symbols. Decoding needs a 256-entry
 * reverse table, built by Format, that turns each symbol byte back into its 6-bit value. The
 * default table runs digits, upper case, lower case, '+', '/', so its text differs from standard
 * Base64 except in length and padding. The string overloads convert through Encoding.Default in
 * both directions.
 */
using System;
using System.Text;
using JALRITIA.Logs;

namespace JALRITIA.Utils
{
    public class Coder64
    {
        /** 默认的64定数表 **/
        private readonly static byte[] srcDigits = {
            //0-9
            (byte)'0',(byte)'1',(byte)'2',(byte)'3',(byte)'4',
            (byte)'5',(byte)'6',(byte)'7',(byte)'8',(byte)'9',
            //A-Z
            (byte)'A',(byte)'B',(byte)'C',(byte)'D',(byte)'E',
            (byte)'F',(byte)'G',(byte)'H',(byte)'I',(byte)'J',
            (byte)'K',(byte)'L',(byte)'M',(byte)'N',(byte)'O',
            (byte)'P',(byte)'Q',(byte)'R',(byte)'S',(byte)'T',
            (byte)'U',(byte)'V',(byte)'W',(byte)'X',(byte)'Y',
            (byte)'Z',
            //a-z
            (byte)'a',(byte)'b',(byte)'c',(byte)'d',(byte)'e',
            (byte)'f',(byte)'g',(byte)'h',(byte)'i',(byte)'j',
            (byte)'k',(byte)'l',(byte)'m',(byte)'n',(byte)'o',
            (byte)'p',(byte)'q',(byte)'r',(byte)'s',(byte)'t',
            (byte)'u',(byte)'v',(byte)'w',(byte)'x',(byte)'y',
            (byte)'z',
            //补足位
            (byte)'+',(byte)'/',
        };
        /** 补足码00-> = **/
        private readonly static byte endCode = (byte)'=';

        /** 默认解码表 **/
        private readonly static byte[] digits;
        static Coder64()
        {
            // The reverse table is built once from the default symbols, for the decode overloads
            // that take no table.
            digits = Format(srcDigits);
        }
        /** 格式化digit表 **/
        public static byte[] Format(byte[] srcDigits)
        {
            // Bytes that are not in the table map to 0, the same value as the first symbol, so
            // decoding never rejects an unknown symbol. If a symbol appears twice, its later
            // position wins.
            byte[] res = new byte[256];
            Array.Clear(res, 0, res.Length);
            for (int i = 0; i < srcDigits.Length; i++)
            {
                res[srcDigits[i]] = (byte)i;
            }
            return res;
        }

        /** 编码 **/
        public static byte[] Encode(byte[] inbuf, int startIndex, int endIndex, byte[] srcDigits, byte endCode)
        {
            if (srcDigits.Length != 64)
            {
                throw new ArgumentException("srcDigits must with members:64.");
            }
            if (startIndex < 0 || endIndex < 0 || endIndex < startIndex)
            {
                throw new IndexOutOfRangeException("offset or length error.");
            }
            // An endIndex past the buffer is clamped rather than rejected. An empty range gives
            // empty output.
            if (endIndex > inbuf.Length)
            {
                endIndex = inbuf.Length;
            }
            // Length rounds the input up to whole groups of 3. Example: 4 bytes give (4+2)/3*4 = 8
            // symbols.
            byte[] res = new byte[((endIndex - startIndex) + 2) / 3 * 4];
            int i = startIndex;
            int resIdx = 0;
            // Each pass takes up to 3 bytes while l counts what is left. With l of 1 or 2, the
            // missing bytes read as 0 and the last one or two symbols become endCode. Example: the
            // single byte 0x4D splits into 010011 and 01 plus zero bits, giving indexes 19 and 16.
            // With the default table that is "JG==".
            for (int l = endIndex - startIndex; l > 0; l -= 3)
            {
                byte b0 = inbuf[i++];
                byte b1 = l == 1 ? (byte)0 : inbuf[i++];
                byte b2 = l == 1 || l == 2 ? (byte)0 : inbuf[i++];
                res[resIdx++] = srcDigits[(b0 >> 2) & 0x3f];
                res[resIdx++] = srcDigits[((b0 << 4) & 0x30) + ((b1 >> 4) & 0xf)];
                res[resIdx++] = l == 1 ? endCode : srcDigits[((b1 << 2) & 0x3c) + ((b2 >> 6) & 0x3)];
                res[resIdx++] = l == 1 || l == 2 ? endCode : srcDigits[b2 & 0x3f];
            }
            return res;
        }
        /** 编码 **/
        public static byte[] Encode(byte[] inbuf, int startIndex, byte[] srcDigits, byte endCode)
        {
            return Encode(inbuf, startIndex, inbuf.Length, srcDigits, endCode);
        }
        /** 编码 **/
        public static byte[] Encode(byte[] inbuf, byte[] srcDigits, byte endCode)
        {
            return Encode(inbuf, 0, srcDigits, endCode);
        }
        /** 编码 **/
        public static byte[] Encode(byte[] inbuf, int startIndex, int endIndex)
        {
            return Encode(inbuf, startIndex, endIndex, srcDigits, endCode);
        }
        /** 编码 **/
        public static byte[] Encode(byte[] inbuf, int startIndex)
        {
            return Encode(inbuf, startIndex, inbuf.Length);
        }
        /** 编码 **/
        public static byte[] Encode(byte[] inbuf)
        {
            return Encode(inbuf, 0);
        }
        /** 编码 **/
        public static string Encode(string inbuf, byte[] srcDigits, byte endCode)
        {
            // The text is turned into bytes with Encoding.Default before encoding, and the symbols
            // are read back with the same encoding.
            return Encoding.Default.GetString(Encode(Encoding.Default.GetBytes(inbuf), srcDigits, endCode));
        }
        /** 编码 **/
        public static string Encode(string inbuf)
        {
            return Encoding.Default.GetString(Encode(Encoding.Default.GetBytes(inbuf)));
        }
        /** 编码 **/
        public static string Encode(string inbuf, string srcDigits, char endCode)
        {
            // srcDigits becomes bytes through Encoding.Default and must come out as exactly 64
            // bytes. endCode keeps only the low byte of the char.
            return Encode(inbuf, Encoding.Default.GetBytes(srcDigits), (byte)endCode);
        }
        /** 解码 **/
        public static byte[] Decode(byte[] inbuf, int startIndex, int endIndex, byte[] digits, byte endCode)
        {
            // Empty input or an empty range returns the input array itself, not a copy. This test
            // runs before the range and table checks, so an empty range is accepted even with a
            // bad table.
            if (inbuf.Length == 0 || startIndex == endIndex)
            {
                return inbuf;
            }
            if (startIndex < 0 || endIndex < 0 || endIndex <= startIndex || endIndex > inbuf.Length)
            {
                throw new IndexOutOfRangeException("offset or length error.");
            }
            if (digits.Length != 256)
            {
                throw new ArgumentException("digits must with members:256. You can use Coder64.format(srcDigits) to get it.");
            }
            // Whole 4-symbol groups give 3 bytes each. A trailing group shorter than 4 is not
            // read, and input under 4 symbols returns the input array itself.
            int res_length = (endIndex - startIndex) / 4 * 3;
            if (res_length == 0)
            {
                return inbuf;
            }
            // Padding is counted only at the end of the range: one endCode drops one byte, two
            // drop two. Example: "JG==" gives 3 - 2 = 1 byte.
            if (inbuf[endIndex - 1] == endCode /*补足一位*/)
            {
                res_length--;
                if (inbuf[endIndex - 2] == endCode)
                { /*补足两位*/
                    res_length--;
                }
            }
            byte[] res = new byte[res_length];
            int i = startIndex;
            int resIdx = 0;
            // Each pair of neighbouring symbols yields one byte. The loop stops at the first
            // endCode inside a group, which keeps resIdx within res_length for padded input.
            // Example: in "JG==", J (19) and G (16) give 76 | 1 = 77, and then '=' ends the loop.
            for (int l = endIndex - startIndex; l >= 4; l -= 4)
            {
                byte b0 = digits[inbuf[i++] & 0xff];
                byte b1 = digits[inbuf[i++] & 0xff];
                res[resIdx++] = (byte)(((b0 << 2) & 0xfc) | ((b1 >> 4) & 0x3));
                if (inbuf[i] == endCode)
                {
                    break;
                }
                b0 = b1;
                b1 = digits[inbuf[i++] & 0xff];
                res[resIdx++] = (byte)(((b0 << 4) & 0xf0) | ((b1 >> 2) & 0xf));
                if (inbuf[i] == endCode)
                {
                    break;
                }
                b0 = b1;
                b1 = digits[inbuf[i++] & 0xff];
                res[resIdx++] = (byte)(((b0 << 6) & 0xc0) | (b1 & 0x3f));
            }
            return res;
        }
        /** 解码 **/
        public static byte[] Decode(byte[] inbuf, int startIndex, byte[] digits, byte endCode)
        {
            return Decode(inbuf, startIndex, inbuf.Length, digits, endCode);
        }
        /** 解码 **/
        public static byte[] Decode(byte[] inbuf, byte[] digits, byte endCode)
        {
            return Decode(inbuf, 0, digits, endCode);
        }
        /** 解码 **/
        public static byte[] Decode(byte[] inbuf, int startIndex, int endIndex)
        {
            return Decode(inbuf, startIndex, endIndex, digits, endCode);
        }
        /** 解码 **/
        public static byte[] Decode(byte[] inbuf, int startIndex)
        {
            return Decode(inbuf, startIndex, inbuf.Length);
        }
        /** 解码 **/
        public static byte[] Decode(byte[] inbuf)
        {
            return Decode(inbuf, 0);
        }
        /** 解码 **/
        public static string Decode(string inbuf, byte[] digits, byte endCode)
        {
            return Encoding.Default.GetString(Decode(Encoding.Default.GetBytes(inbuf), digits, endCode));
        }
        /** 解码 **/
        public static string Decode(string inbuf)
        {
            // Uses the default reverse table and padding symbol.
            return Decode(inbuf, digits, endCode);
        }
        /** 解码 **/
        public static string Decode(string inbuf, string digits, char endCode)
        {
            return Decode(inbuf, Encoding.Default.GetBytes(digits), (byte)endCode);
        }
    }
}
