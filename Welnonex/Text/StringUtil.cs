/*
 * Random codes from a cryptographic random source, format checks by regular expression, and
 * null-tolerant join and URL encoding.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Welnonex.Text
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static class StringUtil
    {
        private const string Digits = "0123456789";
        /// <summary>
        /// The first ten characters are the digits, so CreateRndStrE draws from 62 characters in
        /// all.
        /// </summary>
        private const string Letters = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// 随机数字串
        /// </summary>
        public static string CreateRndStr(int length)
        {
            return Random(Digits, length);
        }

        /// <summary>
        /// 随机字母数字串
        /// </summary>
        public static string CreateRndStrE(int length)
        {
            return Random(Letters, length);
        }

        private static string Random(string chars, int length)
        {
            var sb = new StringBuilder(length);
            for (var i = 0; i < length; i++)
            {
                // GetInt32 picks each index uniformly from 0 to chars.Length − 1; a length of 0
                // gives "", while a negative length makes the StringBuilder constructor throw.
                sb.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            }
            return sb.ToString();
        }

        public static bool IsIPv4(string s)
        {
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
        }

        /// <summary>
        /// 中国大陆11位手机号
        /// </summary>
        public static bool IsMobile(string s)
        {
            // A 1, then a digit from 3 to 9, then nine more digits: eleven in all.
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^1[3-9]\d{9}$");
        }

        /// <summary>
        /// 以逗号连接
        /// </summary>
        public static string Join(string[] items)
        {
            return Join(",", items);
        }

        public static string Join(string separator, string[] items)
        {
            return items == null ? "" : string.Join(separator, items);
        }

        public static string UrlDecode(this string s)
        {
            return WebUtility.UrlDecode(s ?? "");
        }

        public static string UrlEncode(this string s)
        {
            // WebUtility encodes a space as "+"; null encodes or decodes as "".
            return WebUtility.UrlEncode(s ?? "");
        }
    }
}
