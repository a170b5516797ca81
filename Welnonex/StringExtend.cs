/*
 * Null-tolerant string helpers as extension methods: null arrays join to "", and null or empty
 * strings split to an empty array.
 */
using System;

namespace Welnonex
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtend
    {
        public static bool IsNotNullAndEmpty(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string Join(this string[] items, string separator = ",")
        {
            return items == null ? "" : string.Join(separator, items);
        }

        /// <summary>
        /// 拆分字符串并去掉空项，不传分隔符时按逗号拆分
        /// </summary>
        public static string[] SplitBy(this string s, params string[] separators)
        {
            if (string.IsNullOrEmpty(s))
            {
                return new string[0];
            }
            if (separators == null || separators.Length == 0)
            {
                separators = new[] { "," };
            }
            // RemoveEmptyEntries drops only zero-length parts: "a,,b, " gives "a", "b" and " ",
            // and any of several passed separators splits.
            return s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
