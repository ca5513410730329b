using System;

namespace JALRITIA
{
    /// <summary>
    /// 一些基本类型和字节存取的转换器
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// 将short转换成2位字节存入指定位置
        /// </summary>
        /// <param name="s"></param>
        /// <param name="b"></param>
        /// <param name="off"></param>
        public static void Short2Bytes(short s, byte[] b, int off)
        {
            // Little-endian: the low byte comes first, for example 0x1234 gives 34 12.
            b[off] = (byte)(s & 0xff);
            b[off + 1] = (byte)((s >> 8) & 0xff);
        }
        /// <summary>
        /// 将short转换成2位字节
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] Short2Bytes(short s)
        {
            byte[] res = new byte[2];
            Short2Bytes(s, res, 0);
            return res;
        }
        /// <summary>
        /// 从字节数组指定位置获取一个short数据
        /// </summary>
        /// <param name="b"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        public static short Bytes2Short(byte[] b, int off)
        {
            // The high byte shifted into bit 15 restores negative values, for example FF FF gives
            // -1.
            short num = (short)(b[off] & 0xff);
            num |= (short)((b[off + 1] & 0xff) << 8);
            return num;
        }
        /// <summary>
        /// 从字节数组开始获取一个short数据
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static short Bytes2Short(byte[] b)
        {
            return Bytes2Short(b, 0);
        }

        /// <summary>
        /// 将int转换成4字节存入指定位置
        /// </summary>
        /// <param name="i"></param>
        /// <param name="b"></param>
        /// <param name="off"></param>
        public static void Int2Bytes(int i, byte[] b, int off)
        {
            // Little-endian, low byte first, for example 1 gives 01 00 00 00.
            b[off] = (byte)(i & 0xff);
            b[off + 1] = (byte)((i >> 8) & 0xff);
            b[off + 2] = (byte)((i >> 16) & 0xff);
            b[off + 3] = (byte)((i >> 24) & 0xff);
        }
        /// <summary>
        /// 将int转换成4字节
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static byte[] Int2Bytes(int i)
        {
            byte[] res = new byte[4];
            Int2Bytes(i, res, 0);
            return res;
        }
        /// <summary>
        /// 从字节数组指定位置获取一个int数据
        /// </summary>
        /// <param name="b"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        public static int Bytes2Int(byte[] b, int off)
        {
            // The top byte shifted by 24 sets the sign bit, so FF FF FF FF reads as -1.
            int num = b[off] & 0xff;
            num |= ((b[off + 1] & 0xff) << 8);
            num |= ((b[off + 2] & 0xff) << 16);
            num |= ((b[off + 3] & 0xff) << 24);
            return num;
        }
        /// <summary>
        /// 从字节数组开始获取一个int数据
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int Bytes2Int(byte[] b)
        {
            return Bytes2Int(b, 0);
        }
        /// <summary>
        /// 将long转换成8字节存入指定位置
        /// </summary>
        /// <param name="l"></param>
        /// <param name="b"></param>
        /// <param name="off"></param>
        public static void Long2Bytes(long l, byte[] b, int off)
        {
            // Little-endian, 8 bytes, low byte first.
            b[off] = (byte)(l & 0xff);
            b[off + 1] = (byte)((l >> 8) & 0xff);
            b[off + 2] = (byte)((l >> 16) & 0xff);
            b[off + 3] = (byte)((l >> 24) & 0xff);
            b[off + 4] = (byte)((l >> 32) & 0xff);
            b[off + 5] = (byte)((l >> 40) & 0xff);
            b[off + 6] = (byte)((l >> 48) & 0xff);
            b[off + 7] = (byte)((l >> 56) & 0xff);
        }
        /// <summary>
        /// 将long转换成8字节
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public static byte[] Long2Bytes(long l)
        {
            byte[] res = new byte[8];
            Long2Bytes(l, res, 0);
            return res;
        }
        /// <summary>
        /// 从字节数组指定位置获取一个long数据
        /// </summary>
        /// <param name="b"></param>
        /// <param name="off"></param>
        /// <returns></returns>
        public static long Bytes2Long(byte[] b, int off)
        {
            // The 0xffL masks keep each step in long arithmetic. Int arithmetic would lose bytes
            // shifted by 32 or more.
            long num = b[off] & 0xffL;
            num |= ((b[off + 1] & 0xffL) << 8);
            num |= ((b[off + 2] & 0xffL) << 16);
            num |= ((b[off + 3] & 0xffL) << 24);
            num |= ((b[off + 4] & 0xffL) << 32);
            num |= ((b[off + 5] & 0xffL) << 40);
            num |= ((b[off + 6] & 0xffL) << 48);
            num |= ((b[off + 7] & 0xffL) << 56);
            return num;
        }
        /// <summary>
        /// 从字节数组开始获取一个long数据
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static long Bytes2Long(byte[] b)
        {
            return Bytes2Long(b, 0);
        }
    }
}
