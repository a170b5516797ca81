/*
 * Derives a user id as the lowercase 32-character MD5 hex of the mobile number, a null number
 * hashing as an empty string.
 */
namespace Welnonex
{
    /// <summary>
    /// 用户Id
    /// </summary>
    public static class Sid
    {
        /// <summary>
        /// 由手机号得到固定的用户Id：手机号的32位小写MD5（同一手机号总是得到同一Id）
        /// </summary>
        public static string Get(string mobile)
        {
            return Encryptor.Md5Encryptor32(mobile).ToLower();
        }
    }
}
