/*
 * Tests text for any character from a fixed set of ASCII and full-width punctuation.
 */
using System.Text.RegularExpressions;

namespace SybeZa.DetermineStringValidity
{
    public class DetermineSpecialCharacters
    {
        /// <summary>
        /// 判断输入的字符中有没特殊字符
        /// </summary>
        /// <param name="NickName"></param>
        /// <returns></returns>
        public static bool Islegal(string NickName)
        {
            // True means at least one listed character was found, so the result marks text that
            // contains one. Empty text gives false, and null makes IsMatch throw.
            Regex regex = new Regex(@"[~!#$%^&*()+=|{}':;',\[\]%@.<>/＠＃￥％……＆×——‘；：》《。，～、？㈠|㈡|㈢|㈣]");
            bool hasSpecialCharacters = regex.IsMatch(NickName);
            return hasSpecialCharacters;
        }

    }
}
