/*
 * Gives controllers helpers for reading request input: the client address, the host, the raw body,
 * query values, and submitted values looked up in the JSON body, then the form, then the query
 * string. The raw body and the parsed JSON are cached per controller instance, so the body stream
 * is read once however many keys are asked for. PostRequest relies on GetPostString to fill that
 * cache in the JSON case.
 */
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace Welnonex
{
    /// <summary>
    /// 控制器基类：请求参数读取
    /// </summary>
    public class XCoreController : Controller
    {
        /// <summary>
        /// Null means the body has not been read yet. After the first read it holds the text, which
        /// may be empty.
        /// </summary>
        private string postString = null;
        /// <summary>
        /// Null means no JSON has been parsed, either because none has been tried yet or because
        /// the content type is not JSON.
        /// </summary>
        private JObject postJson = null;

        /// <summary>
        /// 客户端IP，优先取代理转发的地址
        /// </summary>
        public string ClientIP
        {
            get
            {
                var forwarded = Request.Headers["X-Forwarded-For"].ToString();
                if (!string.IsNullOrEmpty(forwarded))
                {
                    return forwarded.Split(',')[0].Trim();
                }
                return HttpContext.Connection.RemoteIpAddress == null ? "" : HttpContext.Connection.RemoteIpAddress.ToString();
            }
        }

        /// <summary>
        /// 访问的域名
        /// </summary>
        public string UrlDomain
        {
            get { return Request.Host.Host; }
        }

        /// <summary>
        /// 读取请求正文
        /// </summary>
        public string GetPostString()
        {
            if (postString == null)
            {
                // Buffering makes the body rewindable, so it can be read from the start even after
                // earlier reads. Rewinding again afterwards leaves it readable for later readers.
                Request.EnableBuffering();
                Request.Body.Position = 0;
                // The final true leaves the request stream open when the reader is disposed.
                using (var reader = new StreamReader(Request.Body, System.Text.Encoding.UTF8, false, 1024, true))
                {
                    postString = reader.ReadToEndAsync().GetAwaiter().GetResult();
                }
                Request.Body.Position = 0;
            }
            return postString;
        }

        /// <summary>
        /// 读取查询字符串参数
        /// </summary>
        public string GetRequest(string key, string defaultValue = "")
        {
            if (Request.Query.ContainsKey(key))
            {
                return Request.Query[key].ToString();
            }
            return defaultValue;
        }

        /// <summary>
        /// 读取提交参数：依次为JSON正文、表单、查询字符串
        /// </summary>
        public string PostRequest(string key, string defaultValue = "")
        {
            // An unparseable body becomes an empty object rather than staying null. It is
            // therefore not parsed again, and every lookup falls through to the form and the query
            // string.
            if (postJson == null && Request.ContentType != null && Request.ContentType.Contains("json"))
            {
                try
                {
                    postJson = JObject.Parse(GetPostString());
                }
                catch
                {
                    postJson = new JObject();
                }
            }
            if (postJson != null && postJson.TryGetValue(key, out JToken token) && token.Type != JTokenType.Null)
            {
                // Strings come back without quotes. Other tokens come back as compact JSON: 5
                // gives "5" and {"a":1} gives {"a":1}. A JSON null is treated as absent.
                return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
            }
            if (Request.HasFormContentType && Request.Form.ContainsKey(key))
            {
                return Request.Form[key].ToString();
            }
            return GetRequest(key, defaultValue);
        }

        public int PostRequestInt(string key)
        {
            int value;
            // A missing or non-integer value, such as "1.5", gives 0, so 0 cannot be told apart
            // from absence.
            return int.TryParse(PostRequest(key, ""), out value) ? value : 0;
        }
    }
}
