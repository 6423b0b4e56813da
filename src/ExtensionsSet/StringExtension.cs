/*
 * Splits text into letter/number runs, reads its trailing number and increments the first number
 * in it. LastNumOfString builds on GroupyString. Add finds the first digit run and hands it to a
 * private helper, which rewrites those digits in place in a char list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class StringExtension
    {
        /// <summary>
        /// 分组执行
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static List<string> GroupyString(this string value)
        {
            List<StringBuilder> buildLst = new List<StringBuilder>();
            StringBuilder curBuilder = new StringBuilder();
            foreach (var item in value)
            {
                if (Char.IsLetter(item))
                {
                    // A new group starts only when a letter follows a digit, so "A12B3" splits
                    // into "A12" and "B3". Non-letters, digits included, join the current group.
                    if (curBuilder.Length > 0 && Char.IsNumber(curBuilder[curBuilder.Length - 1]))
                    {
                        buildLst.Add(curBuilder);
                        curBuilder = new StringBuilder();
                    }
                    curBuilder.Append(item);
                }
                else
                {
                    curBuilder.Append(item);
                }
            }
            // The last group is always added, so an empty input yields one empty string.
            buildLst.Add(curBuilder);
            return buildLst.Select(builder => builder.ToString()).ToList();
        }



        public static double ToDouble(this string s)
        {
            // Parses with the current culture's number format and throws on text that is not a
            // number.
            return double.Parse(s);
        }
        /// <summary>
        /// Returns the digits that end the text as an integer, or -1 when there are none. "A12B3"
        /// gives 3.
        /// </summary>
        public static int LastNumOfString(this string input)
        {
            var lstGroup = input.GroupyString();
            if (lstGroup.Count == 0)
            {
                return -1;
            }
            // Digits are taken backwards from the end of the last group until a non-digit is met.
            // An empty run, or one too large for an int, fails to parse and gives -1.
            string last = new string(lstGroup.Last().Reverse().TakeWhile(Char.IsNumber).Reverse().ToArray());
            int result = -1;
            bool success = int.TryParse(last, out result);
            return success ? result : -1;
        }

        /// <summary>
        /// 字符串指定位置的数字加上一个整数.
        /// </summary>
        /// <param name="source">当前字符串，待处理字符串.</param>
        /// <param name="val">将要加的整数.</param>
        /// <returns>计算结果字符串.</returns>
        public static string Add(this string source, int val)
        {
            // Only the first digit run changes, and text with no digit gives an empty string
            // rather than the input. "B9x3" plus 1: the run is "9" at index 1, it becomes "10",
            // and the result is "B10x3".
            var c = source.ToCharArray().ToList();
            int len = source.Length;
            for (var i = 0; i < len; i++)
            {
                if (!Char.IsNumber(c[i]))
                {
                    continue;
                }

                int start = i;
                int count = 1;
                while (++i < len && Char.IsNumber(c[i])) { count++; }

                Add(c, start, count, val);

                var builder = new StringBuilder();
                foreach (var x in c)
                {
                    builder.Append(x);
                }

                return builder.ToString();

            }
            return string.Empty;
        }

        private static void Add(List<char> c, int index, int count, int val)
        {
            int k = 0;
            if (count > 1)
            {
                k = Int32.Parse(new string(c.GetRange(index, count).ToArray()));
            }
            else
            {
                // A single digit is read from its character code; longer runs go through
                // Int32.Parse.
                k = c[index] - '0';
            }

            // The original width is kept, so "007" plus 1 gives "008", with the leading zeros
            // rewritten.
            k += val;

            // Digits are written from right to left within the original width; a carry that
            // needs more places goes in front, so "9" plus 1 gives "10".
            for (int i = index + count - 1; i >= index; i--)
            {
                c[i] = (char)('0' + k % 10);
                k = k / 10;
            }
            if (k > 0) c.InsertRange(index, k.ToString());
        }
    }
}
