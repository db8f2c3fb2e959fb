/*
 * String helpers: one turns a display name into a lowercase identifier with spaces and some
 * punctuation replaced by underscores; the other spells an integer out in English words by
 * recursing on the millions, thousands and hundreds parts.
 */
using System;

namespace Qualenia.Object {
    public class StringUtils {

        public StringUtils() {

        }

        public static string NameToStringId(string name) {
            return name.Trim().ToLower().Replace(' ', '_').Replace('!', '_').Replace('\'', '_').Replace('-', '_').Replace(',', '_');
        }

        public static string NumberToWords(int number) {
            if (number == 0) return "zero";
            if (number < 0) return "minus " + NumberToWords(Math.Abs(number));
            string words = string.Empty;
            if ((number / 1000000) > 0) {
                words += NumberToWords(number / 1000000) + " million ";
                number %= 1000000;
            }
            if ((number / 1000) > 0) {
                words += NumberToWords(number / 1000) + " thousand ";
                number %= 1000;
            }
            if ((number / 100) > 0) {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }
            // Example: 1205 gives "one thousand ", then "two hundred ", then "and five". With no
            // remainder a trailing space stays, e.g. 2000 gives "two thousand ".
            if (number > 0) {
                if (words != string.Empty)
                    words += "and ";
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                if (number < 20)
                    words += unitsMap[number];
                else {
                    // Example: 42 gives tensMap[4] "forty" followed by "-two".
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }
            return words;
        }
    }
}
