// Stand-in for a pinyin converter (no package registry serves one): gives the initials of a name, for codes
// made from names (/system/helper?do=pinyin). ASCII letters and digits are kept as typed; a common Chinese
// character (GB2312 level 1, which is ordered by pinyin) gives the upper-case initial of its reading from its
// GB2312 position; any other character is dropped.
using System.Text;

namespace Welnonex.Text
{
    public static class Pinyin
    {
        // 各声母在GB2312一级汉字中的起始编码（无 I、U、V），最后一项为一级汉字的结束
        private static readonly int[] starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string initials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// 名称转编码：英文字母、数字保留，常用汉字取拼音首字母
        /// </summary>
        public static string Initials(string str)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var gb = Encoding.GetEncoding("gb2312");
            var sb = new StringBuilder();
            foreach (var c in str ?? "")
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        sb.Append(c);
                    }
                    continue;
                }
                var bytes = gb.GetBytes(c.ToString());
                var code = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                for (var i = 0; i < initials.Length; i++)
                {
                    if (code >= starts[i] && code < starts[i + 1])
                    {
                        sb.Append(initials[i]);
                        break;
                    }
                }
            }
            return sb.ToString();
        }
    }
}
