/*
 * Turns an amount into Chinese money words. Every numeric overload converts to decimal and ends in
 * the five-argument Format. That method prints the number with a custom pattern that places a
 * letter marker after each digit position, rewrites the result with one regular expression, and
 * maps each remaining character through a lookup table.
 */
using System;
using System.Text.RegularExpressions;

namespace JALRITIA.Utils
{
    public class MoneyToChinese
    {
        private const String FORMAT = "#M#F#E#D#L#F#E#D#K#F#E#D#J#F#E#D#I#F#E#D#H#F#E#D#G#F#E#D#.0C0B0A";
        private const String PATTERN = @"((?<=-|^)[^-1-9]*)|((?'z'0)[0A-F]*((?=[1-9])|(?'-z'(?=[G-M\.]|$))))|((?'b'[G-M])(?'z'0)[0A-M]*((?=[1-9])|(?'-z'(?=[\.]|$))))";
        private const String REPLACEMENT = @"${b}${z}";
        private const String MONEY_CHINESES = "负圆空零壹贰叁肆伍陆柒捌玖空空空空空空空厘分角拾佰仟萬億兆京垓秭穰";
        private const String MONEY_CHINESE_FORMAT = "{0}{1}空{2}空空空空空空空{3}";

        public static string Format(short value)
        {
            return Format((decimal)value);
        }

        public static string Format(Int32 value)
        {
            return Format((decimal)value);
        }

        public static string Format(float value)
        {
            return Format((decimal)value);
        }

        public static string Format(long value)
        {
            return Format((decimal)value);
        }

        /// <summary>
        /// Casting to decimal throws OverflowException for values outside the decimal range, and
        /// for NaN or infinity.
        /// </summary>
        public static string Format(double value)
        {
            return Format((decimal)value);
        }

        public static string Format(decimal value, String zeroToNineString, String PCTToStalk, String yuan, String negative)
        {
            string _MONEY_CHINESS;
            if (String.IsNullOrEmpty(zeroToNineString) || string.IsNullOrEmpty(PCTToStalk) || string.IsNullOrEmpty(yuan) || string.IsNullOrEmpty(negative))
            {
                // If any one of the four custom strings is null or empty, the built-in table is
                // used and the other strings are ignored.
                _MONEY_CHINESS = MONEY_CHINESES;
            }
            else
            {
                if (zeroToNineString.Length != 10) throw new ArgumentException("String of 0~9 error.");
                if (string.IsNullOrEmpty(PCTToStalk)) throw new ArgumentException("PCTToStalk can't be empty.");
                // The custom table keeps the default layout: negative, yuan, one filler, the ten
                // digits, seven fillers, then PCTToStalk. Positions line up with the default only
                // when negative and yuan are one character each.
                _MONEY_CHINESS = string.Format(MONEY_CHINESE_FORMAT, negative, yuan, zeroToNineString, PCTToStalk);
            }
            // In the custom format the letters are literal markers printed between the digits.
            string temp = value.ToString(FORMAT);
            temp = Regex.Replace(temp, PATTERN, REPLACEMENT);

            // Each character is looked up at its code minus '-': '-' gives entry 0, '.' entry 1,
            // '0' entry 3, and 'A' entry 20, the first entry after the seven fillers.
            return Regex.Replace(temp, ".", m => _MONEY_CHINESS[m.Value[0] - '-'].ToString());
        }

        public static string Format(decimal value)
        {
            return Format(value, null, null, null, null);
        }

    }
}
