/*
 * Packs a user's identity fields and an expiry into an encrypted, URL-safe string, and turns such
 * a string back into an object. Encode stamps the expiry and encrypts the JSON. Decode undoes the
 * character mapping and the decryption without throwing. Check then yields UserSid only while the
 * ticket is unexpired. Both directions must pass the same token.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// 登录票据：字段与过期时间的JSON，用token（为空时用Utility.SessionEncryptKey）AES加密，再转为URL安全的Base64
    /// </summary>
    public class PriroviaTicket
    {
        public string OwnerId { get; set; }
        public string AppCode { get; set; }
        public string UserSid { get; set; }
        public Dictionary<string, string> ExtData { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// 过期时间（Unix秒）
        /// </summary>
        [JsonProperty]
        private long Expire { get; set; }

        public string Encode(int expireSeconds, string token)
        {
            // Encode overwrites Expire on this instance, so encoding the same object again
            // restarts its lifetime from now.
            Expire = Welnonex.XCore.NowUnix + expireSeconds;
            var text = Welnonex.Encryptor.AesEncrypt(JsonConvert.SerializeObject(this), Key(token));
            return text.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Encode的逆运算；无效票据得到空票据（Check返回空串）
        /// </summary>
        public static PriroviaTicket Decode(string ticket, string token)
        {
            try
            {
                var text = ticket.Replace('-', '+').Replace('_', '/');
                // Restores the '=' padding that Encode stripped. A 22-character ticket gets (4 -
                // 22 % 4) % 4 = 2 signs; a 24-character one gets none.
                text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
                var json = Welnonex.Encryptor.AesDecrypt(text, Key(token));
                return JsonConvert.DeserializeObject<PriroviaTicket>(json) ?? new PriroviaTicket();
            }
            catch
            {
                return new PriroviaTicket();
            }
        }

        /// <summary>
        /// 有效且未过期时返回UserSid，否则返回空串
        /// </summary>
        public string Check()
        {
            // An empty ticket from a failed Decode has Expire 0 and a null UserSid, so it always
            // fails here.
            return Expire >= Welnonex.XCore.NowUnix && !string.IsNullOrEmpty(UserSid) ? UserSid : "";
        }

        private static string Key(string token)
        {
            return string.IsNullOrEmpty(token) ? Utility.SessionEncryptKey : token;
        }
    }
}
