/*
 * String encryption helpers: AES and SM4 both derive a 16-byte key by hashing the key string's
 * UTF-8 bytes with MD5, null counting as empty, and each decrypt method catches any exception and
 * returns "". The MD5 helpers produce uppercase hex, and Base64 works over UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Welnonex
{
    /// <summary>
    /// 加解密（AES、Base64、MD5、SM4）
    /// </summary>
    public static class Encryptor
    {
        /// <summary>
        /// AES-128-CBC，密钥为key的MD5，随机IV放在密文前，输出Base64
        /// </summary>
        public static string AesEncrypt(this string text, string key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(key ?? ""));
                // A fresh random IV per call means encrypting the same text twice gives different
                // output.
                var iv = RandomNumberGenerator.GetBytes(16);
                var data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), iv);
                var all = new byte[iv.Length + data.Length];
                iv.CopyTo(all, 0);
                // Layout is IV then ciphertext: "abc" pads to one 16-byte block, giving 32 bytes
                // and 44 Base64 characters.
                data.CopyTo(all, iv.Length);
                return System.Convert.ToBase64String(all);
            }
        }

        /// <summary>
        /// AesEncrypt的逆运算，无效输入返回空串
        /// </summary>
        public static string AesDecrypt(this string text, string key)
        {
            try
            {
                var all = System.Convert.FromBase64String(text);
                // Anything shorter than the IV plus one block cannot be output of AesEncrypt.
                if (all.Length < 32)
                {
                    return "";
                }
                using (var aes = Aes.Create())
                {
                    aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(key ?? ""));
                    var data = aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16));
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch
            {
                return "";
            }
        }

        public static string Base64Encrypt(this string text)
        {
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        /// <summary>
        /// 无效输入返回空串
        /// </summary>
        public static string Base64Decrypt(this string text)
        {
            try
            {
                return Encoding.UTF8.GetString(System.Convert.FromBase64String(text));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 32位大写MD5，重复计算times次（每次对上一次的大写结果再取MD5）
        /// </summary>
        public static string Md5Encryptor32(this string text, int times = 1)
        {
            var result = text ?? "";
            // A times value of zero or less returns the input unchanged, null as ""; times 2
            // hashes the uppercase hex of the first hash.
            for (var i = 0; i < times; i++)
            {
                result = System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(result)));
            }
            return result;
        }

        /// <summary>
        /// 16位大写MD5（32位结果的第8至24位）
        /// </summary>
        public static string Md5Encryptor16(this string text)
        {
            // Takes zero-based characters 8 through 23 of the 32-character hash.
            return Md5Encryptor32(text).Substring(8, 16);
        }

        /// <summary>
        /// SM4-ECB-PKCS7，输出大写十六进制。
        /// 密钥规则：key的UTF-8字节取MD5得到16字节；flag不影响结果（加解密两端传值不同也可互通）。
        /// </summary>
        public static string SM4EncryptECBToHex(this string text, string key, bool flag = false)
        {
            var data = Encoding.UTF8.GetBytes(text ?? "");
            // PKCS7 always adds padding, so output is a multiple of 32 hex characters and empty
            // text still gives 32; ECB mode gives the same output for the same text and key.
            return System.Convert.ToHexString(SM4(true, key).DoFinal(data));
        }

        /// <summary>
        /// SM4EncryptECBToHex的逆运算（十六进制不区分大小写），失败返回空串
        /// </summary>
        public static string SM4DecryptECBFromHex(this string hex, string key, bool flag = false)
        {
            try
            {
                // Odd-length or non-hex input throws here and lands in the catch.
                var data = System.Convert.FromHexString(hex);
                return Encoding.UTF8.GetString(SM4(false, key).DoFinal(data));
            }
            catch
            {
                return "";
            }
        }

        private static IBufferedCipher SM4(bool encrypt, string key)
        {
            // A new cipher is built per call because the buffered cipher holds state between Init
            // and DoFinal; MD5's 16 bytes match the SM4 key size.
            var cipher = new PaddedBufferedBlockCipher(new SM4Engine(), new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(MD5.HashData(Encoding.UTF8.GetBytes(key ?? ""))));
            return cipher;
        }
    }
}
