/*
 * Builds request URLs and makes blocking HTTP GET and POST calls through one shared HttpClient
 * with a 10-second timeout. Each failure, whether an exception or a non-success status, is turned
 * into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace Welnonex.XServer
{
    /// <summary>
    /// URL拼接与HTTP请求
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// One static client serves all calls, and the timeout applies to each request separately.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// host（含协议，如https://a.example/app）+ path + "?" + URL编码的参数。
        /// sign：应用侧签名参数，本程序中没有读取方，这里不追加。
        /// </summary>
        public static string CreateUrl(bool sign, string app, string host, string path, KeyValuePair<string, string>[] parameters)
        {
            var url = (host ?? "").TrimEnd('/');
            if (!string.IsNullOrEmpty(path))
            {
                url += path.StartsWith("/") ? path : "/" + path;
            }
            if (parameters != null && parameters.Length > 0)
            {
                // Null keys or values are encoded as empty text, so (null,"x") yields "=x".
                url += "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key ?? "") + "=" + Uri.EscapeDataString(p.Value ?? "")));
            }
            return url;
        }

        /// <summary>
        /// GET，失败（含非2xx、超时10秒）返回空串
        /// </summary>
        public static string GetResponseString(string url)
        {
            try
            {
                // GetStringAsync throws on a non-2xx status, and that exception ends up in the
                // catch below.
                return client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// POST JSON文本，失败返回空串
        /// </summary>
        public static string PostResponseString(string url, string postData)
        {
            try
            {
                // A null body is sent as an empty UTF-8 JSON string.
                using (var res = client.PostAsync(url, new StringContent(postData ?? "", Encoding.UTF8, "application/json")).GetAwaiter().GetResult())
                {
                    // An empty successful response and a failure both give "", so callers cannot
                    // tell them apart.
                    return res.IsSuccessStatusCode ? res.Content.ReadAsStringAsync().GetAwaiter().GetResult() : "";
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
