/*
 * Current time and Unix-second conversions; formatting uses local time and the current culture,
 * while GetUnix values count UTC seconds since 1970.
 */
using System;

namespace Welnonex
{
    /// <summary>
    /// 日期时间
    /// </summary>
    public static class DateTools
    {
        /// <summary>
        /// 按格式输出当前本地时间
        /// </summary>
        public static string Format(string format)
        {
            return DateTime.Now.ToString(format);
        }

        /// <summary>
        /// Unix时间（秒）按格式输出为本地时间
        /// </summary>
        public static string FormatUnix(this long unix, string format)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime.ToString(format);
        }

        public static DateTime GetNow()
        {
            return DateTime.Now;
        }

        public static long GetUnix()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// 时间转Unix秒（未指定时区按本地时间）
        /// </summary>
        public static long GetUnix(DateTime time)
        {
            // ToUniversalTime treats an Unspecified kind as local: in a UTC+8 zone, 1970-01-01
            // 08:00 unspecified gives 0; the cast drops fractional seconds toward zero.
            return (long)(time.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
        }
    }
}
