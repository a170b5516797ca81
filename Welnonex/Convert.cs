/*
 * Stream and number conversions; the class name hides System.Convert inside this namespace, which
 * is why other files write System.Convert in full.
 */
using System.IO;

namespace Welnonex
{
    /// <summary>
    /// 类型转换
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// 读出流的全部字节
        /// </summary>
        public static byte[] ToBytes(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 转为long，无效时返回0
        /// </summary>
        public static long ToLong(this string value)
        {
            long result;
            // Inputs such as "12.5", null or a value beyond long's range all give 0.
            return long.TryParse(value, out result) ? result : 0;
        }
    }
}
