/*
 * XORs a byte range in place with a key that repeats from the start of the range. Running it again
 * with the same key restores the input.
 */
namespace JALRITIA.Utils
{
    /// <summary>
    /// 异或编解码
    /// </summary>
    public static class Coder
    {
        public static byte[] Code(byte[] b,int offset,int length,byte[] keys)
        {
            for (int i = offset; i < offset+length; i++)
            {
                b[i] = (byte)(b[i] ^ keys[(i - offset) % keys.Length]);
            }
            return b;
        }
        public static byte[] Code(byte[] b, byte[] keys)
        {
            return Code(b, 0, b.Length, keys);
        }
    }
}
