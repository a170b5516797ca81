/*
 * Resolves the license key for a requested domain and keeps each result in a static per-domain
 * cache for 30 minutes. Get first serves a live cache entry, then asks the remote open API for an
 * AES-encrypted JSON key and saves that payload to a local file. When the remote call fails and
 * global Utility.WlnServer is false, it falls back to that file. The decrypted key must list the
 * domain and must not be expired. Every failure comes back as a new wKey whose Content holds the
 * message, so Get never throws. Clear expires an entry early.
 */
using Welnonex.Log;
using Welnonex.Http;
using Welnonex.OpenApi;
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Welnonex.i
{
    public class wKey
    {
        /// <summary>
        /// Keyed by requested domain; an entry counts as live only while its CacheTime is later
        /// than now.
        /// </summary>
        private static Dictionary<string, wKey> cache = new Dictionary<string, wKey>();
        [JsonProperty("wkey")]
        public string WKey { get; set; }
        public string domains { get; set; }
        public int organ { get; set; }
        [JsonProperty("user")]
        public int User { get; set; }
        [JsonProperty("past")]
        public long Expiry { get; set; }
        public string wepay { get; set; }
        [JsonProperty("oem")]
        public string Oem { get; set; }
        public string redirect { get; set; }
        public string Content { get; set; }
        public string Domain { get; set; }
        public string SuperSid { get; set; }
        /// <summary>
        /// Cache expiry for this key; setting it to DateTime.MinValue makes the next Get reload it.
        /// </summary>
        public DateTime CacheTime { get; set; }
        /// <summary>
        /// 清除授权缓存
        /// </summary>
        public void Clear()
        {
            // Marks the entry expired rather than removing it, and looks it up by Domain, which
            // Get sets only on keys it adds to or replaces in the cache.
            if (cache.ContainsKey(this.Domain) && cache[this.Domain].CacheTime > DateTime.Now)
            {
                cache[this.Domain].CacheTime = DateTime.MinValue;
            }
        }
        /// <summary>
        /// db is optional and is used only to load SuperSid for a key about to be cached.
        /// </summary>
        public static wKey Get(string domain, Models.MyContext db = null)
        {
            if (cache.ContainsKey(domain) && cache[domain].CacheTime > DateTime.Now)
            {
                // Wrapping both sides in commas makes only a whole list entry match, so a domain
                // cannot match just part of another entry.
                if (("," + cache[domain].domains + ",").Contains("," + domain + ","))
                {
                    return cache[domain];
                }
                else
                {
                    // Expires the entry so the next call reloads it from the remote API or the
                    // file.
                    cache[domain].CacheTime = DateTime.MinValue;
                    return new wKey() { Content = "当前访问的域名与授权内容不一致" };
                }
            }
            try
            {
                var pstr = "";
                var pfile = Welnonex.IO.PathTool.Map("welnonex.wkey");
                var getkey = Welnonex.OpenApi.Common.Get<string>("xsapp", "wkey", new KeyValuePair<string, string>("domain", domain));
                if (getkey.success)
                {
                    pstr = Encryptor.AesDecrypt(getkey.data, "iskey");
                    try
                    {
                        if (!string.IsNullOrEmpty(pstr))
                        {
                            // Saves the still-encrypted payload, and only when it decrypted to
                            // text, so the file holds the last response that decrypted to text; a
                            // write failure is only logged.
                            Welnonex.IO.FileEx.Write(pfile, getkey.data);
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.Error("wkey write error. " + ex.Message);
                    }
                }
                else if (!global::Utility.WlnServer && Welnonex.IO.FileEx.Exists(pfile))
                {
                    // The file is used only when the remote call failed.
                    pstr = Encryptor.AesDecrypt(Welnonex.IO.FileEx.Read(pfile), "iskey");
                    if (string.IsNullOrEmpty(pstr) || !pstr.Contains("wkey"))
                    {
                        return new wKey() { Content = "授权文件加载失败，请检查证书配置是否正确" };
                    }
                }
                if (!string.IsNullOrEmpty(pstr))
                {
                    var val = JsonConvert.DeserializeObject<wKey>(pstr);
                    if (val != null && !string.IsNullOrEmpty(val.WKey))
                    {
                        if (("," + val.domains + ",").Contains("," + domain + ","))
                        {
                            if (val.Expiry > 0 && val.Expiry < DateTools.GetUnix())
                            {
                                return new wKey() { Content = "授权服务期已超时，请及时续费" };
                            }
                            else if (cache.ContainsKey(domain) && !global::Utility.WlnServer)
                            {
                                // Extends the existing cached entry's expiry and returns the newly
                                // parsed key without storing it.
                                cache[domain].CacheTime = DateTime.Now.AddMinutes(30);
                                return val;
                            }
                            else
                            {
                                if (db != null)
                                {
                                    // Without db, SuperSid keeps whatever value the JSON supplied.
                                    val.SuperSid = Models.Setting.Get(val.WKey, "SuperSid", "", db);
                                }
                                val.Domain = domain;
                                // Moves the requested domain to the front, so "b.com,a.com" for
                                // a.com becomes "a.com,b.com,a.com" and then "a.com,b.com".
                                val.domains = (domain + "," + val.domains).Replace("," + domain, "");
                                val.CacheTime = DateTime.Now.AddMinutes(30);
                                if (cache.ContainsKey(domain))
                                {
                                    cache[domain] = val;
                                }
                                else
                                {
                                    Loger.Console("Loading wkey " + val.WKey + " on " + domain, ConsoleColor.DarkGreen);
                                    cache.TryAdd(domain, val);
                                }
                                return val;
                            }
                        }
                        else
                        {
                            return new wKey() { Content = "当前访问的域名与授权内容不一致" };
                        }
                    }
                }
                // Reached when neither source produced text, or the JSON had no wkey value.
                return new wKey() { Content = "404 您正在访问的页面无效!" };
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as a Content message.
                Loger.Error("wkey load error. " + ex.Message);
                return new wKey() { Content = "wkey load error. " + ex.Message };
            }
        }
    }
}
