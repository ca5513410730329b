/*
 * Checks the utility classes against fixed worked values: byte conversion, XOR and Base64-style
 * coding, MD5 digests, GZip round trips, Chinese money wording, size and time formatting, and the
 * coded exception messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JALRITIA.Utils;
using Xunit;

namespace JALRITIA.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// These subclasses reach the base constructor that takes an explicit code.
        /// </summary>
        private class CodedBusinessException : BusinessException
        {
            public CodedBusinessException(int code) : base(code, "bad") { }
        }

        private class CodedSystemException : JALRITIA.SystemException
        {
            public CodedSystemException(int code) : base(code, "bad") { }
        }

        private static string TempFolder()
        {
            // The N format gives 32 hex digits with no dashes, so each call gets a new empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void U1_ConverterUsesLittleEndianBytes()
        {
            // Little-endian order puts the low byte first: 0x1234 becomes 34 12, and -2 in two's
            // complement is FE FF FF FF.
            Assert.Equal(new byte[] { 0x34, 0x12 }, Converter.Short2Bytes(0x1234));
            Assert.Equal(-1, Converter.Bytes2Short(new byte[] { 0xFF, 0xFF }));
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF }, Converter.Int2Bytes(-2));
            byte[] b = new byte[12];
            // The offset overloads write at, and read from, an index inside a larger buffer.
            // Offset 3 plus 8 bytes still fits in 12.
            Converter.Int2Bytes(-123456, b, 1);
            Assert.Equal(-123456, Converter.Bytes2Int(b, 1));
            Converter.Long2Bytes(-1234567890123L, b, 3);
            Assert.Equal(-1234567890123L, Converter.Bytes2Long(b, 3));
            // long.MinValue round-trips, so the sign bit in the top byte survives.
            Assert.Equal(long.MinValue, Converter.Bytes2Long(Converter.Long2Bytes(long.MinValue)));
        }

        [Fact]
        public void U2_CoderXorsWithARepeatingKey()
        {
            byte[] key = { 0xFF, 0x0F };
            // The key repeats over the input: 1^FF=FE, 2^0F=0D, 3^FF=FC. Applying XOR with the
            // same key again restores the input.
            byte[] coded = Coder.Code(new byte[] { 1, 2, 3 }, key);
            Assert.Equal(new byte[] { 0xFE, 0x0D, 0xFC }, coded);
            Assert.Equal(new byte[] { 1, 2, 3 }, Coder.Code(coded, key));
        }

        [Fact]
        public void U3_Coder64EncodesAndDecodes()
        {
            // The default table differs from the standard one: hi encodes to Q6a= here but to aGk=
            // with the standard table below.
            Assert.Equal("Q6a=", Coder64.Encode("hi"));
            Assert.Equal("hi", Coder64.Decode("Q6a="));
            Assert.Equal("", Coder64.Encode(""));
            byte[] three = { 1, 2, 3 };
            // For n from 1 to 3 input bytes the output is always 4 characters, with 3 - n pad
            // characters starting at index 1 + n. For n = 1 that means two pads, at indexes 2 and
            // 3.
            for (int n = 1; n <= 3; n++)
            {
                byte[] src = new byte[n];
                Array.Copy(three, src, n);
                byte[] coded = Coder64.Encode(src);
                Assert.Equal(4, coded.Length);
                Assert.Equal(new string('=', 3 - n), Encoding.ASCII.GetString(coded, 1 + n, 3 - n));
                Assert.Equal(src, Coder64.Decode(coded));
            }

            string standard = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
            Assert.Equal("aGk=", Coder64.Encode("hi", standard, '='));
            // Decode is given the table through Format and the pad as a byte, while the
            // string-and-char Decode call at the end throws ArgumentException.
            Assert.Equal("hi", Coder64.Decode("aGk=", Coder64.Format(Encoding.ASCII.GetBytes(standard)), (byte)'='));

            // A table one character short, 63 instead of 64, is rejected.
            Assert.Throws<ArgumentException>(() => Coder64.Encode("hi", standard.Substring(1), '='));
            Assert.Throws<IndexOutOfRangeException>(() => Coder64.Encode(three, 2, 1));
            Assert.Throws<ArgumentException>(() => Coder64.Decode("aGk=", standard, '='));
        }

        [Fact]
        public void U4_MD5DigestsBytesStringsFilesAndFolders()
        {
            // Code16 is the middle 16 hex characters of the 32-character digest, taken from index
            // 8.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MD5.Code32("abc"));
            Assert.Equal("3CD24FB0D6963F7D", MD5.Code16("abc"));
            // The byte overload returns the same hex text as ASCII bytes.
            Assert.Equal("3CD24FB0D6963F7D", Encoding.ASCII.GetString(MD5.Code16(Encoding.ASCII.GetBytes("abc"))));

            string dir = TempFolder();
            string sub = Path.Combine(dir, "sub");
            Directory.CreateDirectory(sub);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(sub, "b.txt"), "abc");
            Assert.Equal("3CD24FB0D6963F7D", MD5.FileCode16(Path.Combine(dir, "a.txt")));
            // Files map to their digest string and subfolders to a nested dictionary, both keyed
            // by full path. So dir has 2 entries: a.txt and sub.
            IDictionary<string, object> digests = MD5.DirectoryCode32(dir);
            Assert.Equal(2, digests.Count);
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", digests[Path.Combine(dir, "a.txt")]);
            IDictionary<string, object> nested = (IDictionary<string, object>)digests[sub];
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", nested[Path.Combine(sub, "b.txt")]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void U5_CompressUtilGZipsBytesAndFiles()
        {
            byte[] data = Encoding.UTF8.GetBytes("short");
            Assert.Equal(data, CompressUtil.UnGZip(CompressUtil.GZip(data)));

            string dir = TempFolder();
            string src = Path.Combine(dir, "src.txt");
            string gz = Path.Combine(dir, "src.gz");
            string dest = Path.Combine(dir, "dest.txt");
            File.WriteAllText(src, "short");
            // Both targets start longer than the output, so the checks show the old bytes are
            // replaced rather than partly overwritten.
            File.WriteAllBytes(gz, new byte[1000]);
            File.WriteAllBytes(dest, new byte[100]);
            CompressUtil.GZip(src, gz);
            Assert.True(new FileInfo(gz).Length < 100);
            CompressUtil.UnGZip(gz, dest);
            Assert.Equal("short", File.ReadAllText(dest));

            // The source and the target may be the same path, in both directions.
            CompressUtil.GZip(src, src);
            Assert.Equal(data, CompressUtil.UnGZip(File.ReadAllBytes(src)));
            CompressUtil.UnGZip(src, src);
            Assert.Equal("short", File.ReadAllText(src));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void U6_MoneyToChineseFormatsAmounts()
        {
            Assert.Equal("壹仟贰佰叁拾肆圆伍角陆分", MoneyToChinese.Format(1234.56m));
            // A negative amount gets the prefix, and the empty jiao place shows as 零 before the
            // fen.
            Assert.Equal("负伍圆零柒分", MoneyToChinese.Format(-5.07m));
            // Zeros between groups collapse to a single 零: 100010001 splits as 1, 0001, 0001
            // across 億, 萬 and 圆.
            Assert.Equal("壹億零壹萬零壹圆", MoneyToChinese.Format(100010001m));
            // This overload takes the digit characters, the unit characters, the yuan word and the
            // minus word.
            Assert.Equal("负五元〇七分", MoneyToChinese.Format(-5.07m, "〇一二三四五六七八九", "厘分角拾佰仟万亿兆京垓秭穰", "元", "负"));
            // A four-character digit string is rejected.
            Assert.Throws<ArgumentException>(() => MoneyToChinese.Format(1m, "0123", "厘分角拾佰仟万亿兆京垓秭穰", "元", "负"));
        }

        [Fact]
        public void U7_ToolUtilsFormatsSizesAndTimes()
        {
            // 1536 / 1024 gives 1.5 KiB, while 512 stays in bytes.
            Assert.Equal("1.5 KiB", ToolUtils.FormatByteSize(1536, false));
            Assert.Equal("512 B", ToolUtils.FormatByteSize(512, false));
            // 12345678 ticks of 100 ns is 1.2345678 s. Two units print 1s234ms, and three add the
            // remaining 567800 ns.
            Assert.Equal("1s234ms", ToolUtils.FormatTime(12345678, 2, 0));
            Assert.Equal("1s234ms567800ns", ToolUtils.FormatTime(12345678, 3, 0));
            long ticks = new DateTime(2020, 1, 1, 8, 0, 0).Ticks;
            // The conversion gives Java milliseconds from the Unix epoch, and converting back
            // returns the original ticks.
            Assert.Equal(1577836800000L, ToolUtils.CShapTicksToJavaMillisecond(ticks));
            Assert.Equal(ticks, ToolUtils.JavaMillisecondToCShapTicks(1577836800000L));
        }

        [Fact]
        public void E1_BusinessExceptionCodes()
        {
            // Codes print padded to five digits inside the brackets, and the plain constructor
            // uses code 1.
            Assert.Equal("__BEx[00001]:bad", new BusinessException("bad").Message);
            Assert.Equal("__BEx[00012]:bad", new CodedBusinessException(12).Message);
            // Code 0 is rejected.
            Assert.Throws<ArgumentException>(() => new CodedBusinessException(0));
        }

        [Fact]
        public void E2_SystemExceptionCodes()
        {
            JALRITIA.SystemException e = new JALRITIA.SystemException("bad");
            // Without a code the error code is -int.MaxValue, which prints unpadded because it
            // already exceeds five digits.
            Assert.Equal(-int.MaxValue, e.ErrorCode);
            Assert.Equal("__SEx[-2147483647]:bad", e.Message);
            // -1000 prints as -01000, padded to five digits after the sign, while 5 and -999 are
            // both rejected.
            Assert.Equal("__SEx[-01000]:bad", new CodedSystemException(-1000).Message);
            Assert.Throws<ArgumentException>(() => new CodedSystemException(5));
            Assert.Throws<ArgumentException>(() => new CodedSystemException(-999));
        }
    }
}
