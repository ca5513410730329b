/*
 * Computes MD5 digests of byte arrays, strings, files and directory trees, and returns them as hex
 * text built from a 16-symbol table that callers may replace. Every Code32 form returns the whole
 * digest as 32 symbols. Every Code16 form returns 16 symbols taken from the middle 8 digest bytes.
 * Strings become bytes through Encoding.Default, and symbols become a string the same way, so
 * results for non-ASCII text depend on the platform's default encoding. The directory forms walk
 * the tree recursively and map each path to a nested dictionary or a hash string.
 */
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace JALRITIA.Utils
{
    /// <summary>
    /// 消息摘要：MD5算法，提供16/32位加密文件或字符串的方法
    /// </summary>
    public static class MD5
    {
        /** 默认的数字表 **/
        private readonly static byte[] digits = { 
            /** 0-9 **/
            (byte)'0',(byte)'1',(byte)'2',(byte)'3', (byte)'4',(byte)'5',(byte)'6',(byte)'7', (byte)'8',(byte)'9',
            /** A-F **/
            (byte)'A',(byte)'B',(byte)'C',(byte)'D', (byte)'E',(byte)'F'
        };

        /// <summary>
        /// 将MD5(128bit/16byte)转换成16位加密字符(64bit/8byte)
        /// </summary>
        /// <param name="md5Code">16byte密文</param>
        /// <param name="digits">16个数</param>
        /// <returns></returns>
        private static byte[] To16(byte[] md5Code, byte[] digits)
        {
            // Only digest bytes 4 through 11 are used, two symbols each, so the result equals
            // characters 8 to 23 of the 32-symbol form. The mask digits.Length - 1 gives a 4-bit
            // index only when the table holds 16 symbols.
            byte[] src = new byte[md5Code.Length];
            for (int i = 0; i < md5Code.Length / 2; i++)
            {
                // The high nibble comes first, then the low nibble, as in To32.
                src[2 * i] = digits[(md5Code[i + 4] >> 4) & (digits.Length - 1)];
                src[2 * i + 1] = digits[md5Code[i + 4] & (digits.Length - 1)];
            }
            return src;
        }

        /// <summary>
        /// 将MD5(128bit/16byte)转换成32位加密字符(128bit/16byte)
        /// </summary>
        /// <param name="md5Code">16byte密文</param>
        /// <param name="digits">16个数</param>
        /// <returns></returns>
        private static byte[] To32(byte[] md5Code, byte[] digits)
        {
            // Two symbols per digest byte: 16 bytes give 32 symbols.
            byte[] src = new byte[md5Code.Length * 2];
            for (int i = 0; i < md5Code.Length; i++)
            {
                // Example: the digest byte 0x3F gives '3' then 'F'. The default table produces
                // upper-case letters.
                src[2 * i] = digits[(md5Code[i] >> 4) & (digits.Length - 1)];
                src[2 * i + 1] = digits[md5Code[i] & (digits.Length - 1)];
            }
            return src;
        }


        /// <summary>
        /// 对字节数组进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static byte[] Code16(byte[] src,int offset,int length, byte[] digits)
        {
            // The name is fully qualified because this class is itself named MD5 and would
            // otherwise hide the library type. A new hash object is created on each call.
            byte[] f = System.Security.Cryptography.MD5.Create().ComputeHash(src,offset,length);
            return To16(f, digits);
        }
        /// <summary>
        /// 对字节数组进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static byte[] Code16(byte[] src, byte[] digits)
        {
            return Code16(src, 0, src.Length, digits);
        }
        /// <summary>
        /// 对字节数组进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] Code16(byte[] src, int offset, int length)
        {
            return Code16(src, offset, length, digits);
        }
        /// <summary>
        /// 对字节数组进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static byte[] Code16(byte[] src)
        {
            return Code16(src, 0, src.Length);
        }
        /// <summary>
        /// 对字符串进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string Code16(string src, byte[] digits)
        {
            // The string is turned into bytes before hashing, so the same text can hash
            // differently where the default encoding differs.
            return Encoding.Default.GetString(Code16(Encoding.Default.GetBytes(src), digits));
        }
        /// <summary>
        /// 对字符串进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string Code16(string src, string digits)
        {
            // The table string is converted with the same encoding and must yield 16 bytes.
            return Code16(src, Encoding.Default.GetBytes(digits));
        }
        /// <summary>
        /// 对字符串进行16位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Code16(string src)
        {
            // Uses the default table of digits and upper-case letters.
            return Code16(src, digits);
        }

        /// <summary>
        /// 对字节数组进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static byte[] Code32(byte[] src, int offset, int length, byte[] digits)
        {
            byte[] f = System.Security.Cryptography.MD5.Create().ComputeHash(src, offset, length);
            return To32(f, digits);
        }
        /// <summary>
        /// 对字节数组进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static byte[] Code32(byte[] src, byte[] digits)
        {
            return Code32(src, 0, src.Length, digits);
        }
        /// <summary>
        /// 对字节数组进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] Code32(byte[] src, int offset, int length)
        {
            return Code32(src, offset, length, digits);
        }
        /// <summary>
        /// 对字节数组进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static byte[] Code32(byte[] src)
        {
            return Code32(src, digits);
        }
        /// <summary>
        /// 对字符串进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string Code32(string src, byte[] digits)
        {
            // Same conversion path as Code16, but with the full digest.
            return Encoding.Default.GetString(Code32(Encoding.Default.GetBytes(src), digits));
        }
        /// <summary>
        /// 对字符串进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string Code32(string src, string digits)
        {
            return Code32(src, Encoding.Default.GetBytes(digits));
        }
        /// <summary>
        /// 对字符串进行32位MD5加密
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string Code32(string src)
        {
            return Code32(src, digits);
        }

        /// <summary>
        /// 对文件进行16位MD5加密(使用指定的数字表)
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="digits">16位的数字表</param>
        public static string FileCode16(string fileName,byte[] digits)
        {
            // The file is hashed as a stream, so it is not loaded whole into memory. The finally
            // closes it even when hashing throws.
            FileStream fs = File.OpenRead(fileName);
            try
            {
                byte[] f = System.Security.Cryptography.MD5.Create().ComputeHash(fs);
                return Encoding.Default.GetString(To16(f, digits));
            }
            finally
            {
                fs.Close();
            }
        }
        /// <summary>
        /// 对文件进行16位MD5加密
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string FileCode16(string fileName)
        {
            return FileCode16(fileName, digits);
        }
        /// <summary>
        /// 对文件夹进行16位MD5加密(使用指定的数字表)
        /// </summary>
        /// <param name="directory">文件夹名</param>
        /// <param name="digits">16位的数字表</param>
        public static IDictionary<string,object> DirectoryCode16(string directory, byte[] digits)
        {
            // Keys are paths as returned by Directory.GetDirectories and GetFiles. A
            // subdirectory's value is its own nested dictionary, and a file's value is its hash
            // string. A path that is not an existing directory gives an empty dictionary. A file
            // that cannot be read throws, and that ends the whole walk.
            var res = new Dictionary<string, object>();
            if (Directory.Exists(directory))
            {
                string[] dirs = Directory.GetDirectories(directory);
                for ( int i = 0; i < dirs.Length; i++)
                {
                    // Subdirectories are hashed before files, and the recursion goes as deep as
                    // the tree does.
                    res[dirs[i]] = DirectoryCode16(dirs[i], digits);
                }
                string[] files = Directory.GetFiles(directory);
                for (int i = 0; i < files.Length; i++)
                {
                    res[files[i]] = FileCode16(files[i], digits);
                }
            }
            return res;
        }
        /// <summary>
        /// 对文件夹进行16位MD5加密
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static IDictionary<string, object> DirectoryCode16(string directory)
        {
            return DirectoryCode16(directory, digits);
        }

        /// <summary>
        /// 对文件进行32位MD5加密(使用指定的数字表)
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="digits">16位的数字表</param>
        public static string FileCode32(string fileName, byte[] digits)
        {
            // Same stream handling as FileCode16, with the full 32-symbol result.
            FileStream fs = File.OpenRead(fileName);
            try
            {
                byte[] f = System.Security.Cryptography.MD5.Create().ComputeHash(fs);
                return Encoding.Default.GetString(To32(f, digits));
            }
            finally
            {
                fs.Close();
            }
        }
        /// <summary>
        /// 对文件进行32位MD5加密
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string FileCode32(string fileName)
        {
            return FileCode32(fileName, digits);
        }
        /// <summary>
        /// 对文件夹进行32位MD5加密(使用指定的数字表)
        /// </summary>
        /// <param name="directory">文件夹名</param>
        /// <param name="digits">16位的数字表</param>
        public static IDictionary<string, object> DirectoryCode32(string directory, byte[] digits)
        {
            // Same walk as DirectoryCode16, with 32-symbol hashes for the files.
            var res = new Dictionary<string, object>();
            if (Directory.Exists(directory))
            {
                string[] dirs = Directory.GetDirectories(directory);
                for (int i = 0; i < dirs.Length; i++)
                {
                    res[dirs[i]] = DirectoryCode32(dirs[i], digits);
                }
                string[] files = Directory.GetFiles(directory);
                for (int i = 0; i < files.Length; i++)
                {
                    res[files[i]] = FileCode32(files[i], digits);
                }
            }
            return res;
        }
        /// <summary>
        /// 对文件夹进行32位MD5加密
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static IDictionary<string, object> DirectoryCode32(string directory)
        {
            return DirectoryCode32(directory, digits);
        }

    }
}
