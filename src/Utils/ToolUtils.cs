/*
 * Small formatting and conversion helpers: byte counts as readable sizes, tick counts as compound
 * durations, and conversion between .NET ticks and a millisecond count shifted by a fixed
 * constant.
 */
using System;

namespace JALRITIA.Utils {
    public static class ToolUtils {

        /// <summary>
        /// 格式化文件大小
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="si"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns></returns>
        public static string FormatByteSize(long bytes, bool si, int decimalPlaces) {
            // Picks the largest unit power that is not above the value. For example 1536 bytes
            // with si false gives exponent 1, prefix "Ki" and "1.5 KiB". Values below one unit are
            // printed in plain bytes, such as "999 B" with si true.
            int unit = si ? 1000 : 1024;
            if (bytes < unit) return bytes + " B";
            int exponent = (int)(Math.Log(bytes) / Math.Log(unit));
            string prefix = (si ? "kMGTPE" : "KMGTPE")[exponent - 1] + (si ? "" : "i");
            return string.Format("{0:F" + decimalPlaces + "} {1}B", bytes / Math.Pow(unit, exponent), prefix);
        }

        /// <summary>
        /// 格式化文件大小
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="si"></param>
        /// <returns></returns>
        public static string FormatByteSize(long bytes, bool si) {
            return FormatByteSize(bytes, si, 1);
        }

        /// <summary>
        /// The indexes match the slots of v in FormatTime: nanoseconds, milliseconds, seconds,
        /// minutes, hours and days.
        /// </summary>
        private static readonly string[] TIME_UNIT = new[] { "ns", "ms", "s", "m", "h", "d" };
        
        /// <summary>
        /// 时间格式化
        /// </summary>
        /// <param name="ticks"></param>
        /// <param name="c"></param>
        /// <param name="mu"></param>
        /// <returns></returns>
        public static string FormatTime(long ticks, int c, int mu) {
            long[] v = new long[6];
            int counter = 0;
            // A tick is 100 nanoseconds.
            v[counter] = ticks % 10000L * 100L;
            // Worked example: 12345678 ticks gives 567800, 234 and 1, with counter 2. With c = 2
            // and mu = 0 the result is "1s234ms".
            if ((ticks = ticks / 10000L) > 0) {
                v[++counter] = ticks % 1000L;
                if ((ticks = ticks / 1000L) > 0) {
                    v[++counter] = ticks % 60L;
                    if ((ticks = ticks / 60L) > 0) {
                        v[++counter] = ticks % 60L;
                        if ((ticks = ticks / 60L) > 0) {
                            v[++counter] = ticks % 24L;
                            if ((ticks = ticks / 24L) > 0) {
                                v[++counter] = ticks;
                            }
                        }
                    }
                }
            }
            // c is the number of units shown, counted down from the largest one present, and mu is
            // the index of the smallest unit allowed; a c larger than the units present is cut to
            // counter + 1.
            if (c > counter) c = counter + 1;
            string result = string.Empty;
            while (c-- > 0 && counter >= mu) {
                result += v[counter] + TIME_UNIT[counter--];
            }
            // When no unit at or above mu is present, the result is zero in that unit: 5000 ticks
            // with mu = 1 leaves only nanoseconds, so the loop never runs and "0ms" is returned.
            if (result == string.Empty) return "0" + TIME_UNIT[mu];
            return result;
        }

        private const long JAVA_TIME = 62135625600000;

        /// <summary>
        /// Divides the ticks by 10000 to get milliseconds and subtracts JAVA_TIME. The reverse adds
        /// it back and multiplies, so sub-millisecond ticks are lost on a round trip.
        /// </summary>
        public static long CShapTicksToJavaMillisecond(long cshapTicks) {
            return cshapTicks / 10000 - JAVA_TIME;
        }

        public static long JavaMillisecondToCShapTicks(long javaMillisecond) {
            return (javaMillisecond + JAVA_TIME) * 10000;
        }
    }
}
